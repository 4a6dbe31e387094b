/*
 * Resolves localized strings by namespace, key, optional property and language, and applies them
 * to WinForms controls, components, actions, tooltips and help files. Namespaces load lazily from
 * registered providers into a per-language cache the first time a lookup touches them. Public
 * indexers add "-STRINGS" to the namespace and go through GetStrCoded, GetStrUncoded and
 * LoadNamespace; a missing or empty value falls back through GetDefaultValue, which also raises
 * OnMissingTranslation. In DEBUG with save mode on, lookups write code defaults into the cache,
 * and Save passes the cache to a DebugProvider. Load(LangRes) handles a form's components first,
 * then walks its control tree, keying each item by a dot-joined path of names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using QUADATO.Harness.Common.Actions;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem.LangResImpl;
using QUADATO.Harness.Common.Events;
using QUADATO.Harness.Common.LrsSystem.TestMode;
using QUADATO.Harness.Common.Utils;
using Action = QUADATO.Harness.Common.Actions.Action;

namespace QUADATO.Harness.Common.LrsSystem
{
	public class LRS : Singleton<LRS>
	{
		#region Definitions

		/// <summary>
		/// One row of the language table. Symbol and LanguageCode hold the same culture names, but
		/// the lookups below match them with different Match arguments.
		/// </summary>
		private class LanguageInfo
		{
			public LanguageInfo(Language harnessLangId, string symbol, int languageCodeId, string languageCode, string lrsID)
			{
				HarnessLangId = harnessLangId;
				Symbol = symbol;
				LanguageCodeId = languageCodeId;
				LanguageCode = languageCode;
				LrsID = lrsID;
			}
			
			public Language HarnessLangId { get; }
			public string Symbol { get; }
			public int LanguageCodeId { get; }
			public string LanguageCode { get; }
			public string LrsID { get; }
		}

		/// <summary>
		/// Built once per type, keyed by Language; ToDictionary throws if two rows share a
		/// Language. Language.Empty has no row, so the conversion helpers return their fallbacks
		/// for it.
		/// </summary>
		private static readonly Dictionary<Language, LanguageInfo> LanguageInfos = new []
		{
			new LanguageInfo(Language.German, "de-DE", 1031, "de-DE", "DE"),	//  German (Germany)
			new LanguageInfo(Language.English, "en-US", 1033, "en-US", "EN"),	//  English (United States)
			new LanguageInfo(Language.French, "fr-FR", 1036, "fr-FR", "FR"),	//  French (France)
			new LanguageInfo(Language.Italian, "it-IT", 1040, "it-IT", "IT"),	//  Italian (Italy)
			new LanguageInfo(Language.Spanish, "es-ES", 1034, "es-ES", "ES"),	//  Spanish (Spain, Traditional Sort)
			new LanguageInfo(Language.Russian, "ru-RU", 1049, "ru-RU", "RU"),	//  Russian (Russia)
			new LanguageInfo(Language.Japanese, "ja-JP", 1041, "ja-JP", "JP"),	//  Japanese (Japan)
			new LanguageInfo(Language.Korean, "ko-KR", 1042, "ko-KR", "KO"),	//  Korean (Korea)
			new LanguageInfo(Language.Chinese_traditional, "zh-TW", 1028, "zh-TW", "CT"),	//  Chinese (Taiwan)
			new LanguageInfo(Language.Chinese_simplified, "zh-CN", 2052, "zh-CN", "CS"),	//  Chinese (People's Republic of China)
			new LanguageInfo(Language.Hungarian, "hu-HU", 1038, "hu-HU", "HU"),	//  Hungarian (Hungary)
			new LanguageInfo(Language.Polish, "pl-PL", 1045, "pl-PL", "PL"),	//  Polish (Poland)
			new LanguageInfo(Language.Czech, "cs-CZ", 1029, "cs-CZ", "CZ"),	//  Czech (Czech Republic)
			new LanguageInfo(Language.Turkish, "tr-TR", 1055, "tr-TR", "TR"),   //  Turkish (Turkey)
			}.ToDictionary(li => li.HarnessLangId);

		#endregion

		#region fields
		/// <summary>
		/// The stored language. While test mode is on, the Language property ignores it and returns
		/// the test-mode language instead.
		/// </summary>
		private Language _language = Language.English;
		private List<ILRSProvider> _providers;
		/// <summary>
		/// Cache of loaded items, Language → namespace → namespace item, filled by
		/// LoadNamespaceInternal. Save passes the whole cache to the DebugProvider.
		/// </summary>
		private Dictionary<Language, Dictionary<string, LRSNamespaceItem>> _items;
		/// <summary>
		/// Maps each namespace to the provider that serves it. When two providers report the same
		/// namespace, the one added later wins.
		/// </summary>
		private Dictionary<string, ILRSProvider> _namespaces;
		/// <summary>
		/// Recipe per namespace, passed to LRSReflect.LoadProperties. Set by AddProvider, or set to
		/// the default recipe when an unregistered namespace is first loaded.
		/// </summary>
		private Dictionary<string, Recipe /*used for loading*/> _recipes;
		private Recipe _defaultRecipe;

		/// <summary>
		/// Save mode has effect only together with CommonFlags.DEBUG. It also makes LoadNamespace
		/// load every language.
		/// </summary>
		private bool _SAVE_MODE;
		/// <summary>
		/// Set by the indexers and LoadAction in DEBUG. The namespace-based GetStrUncoded takes the
		/// save path only while this, DEBUG and save mode are all true.
		/// </summary>
		private bool _SaveNextItem;
		public static bool CaseSensitive = true;
		public static int SolutionDirLevel = 1;
		/// <summary>
		/// Set by the constructor when the test-mode file parses. While true, Language reads from
		/// _TestModeInfo, the setter does nothing, and LoadNamespace loads every language.
		/// </summary>
		internal static bool _TestMode = false;
		/// <summary>
		/// True only while Load(LangRes) runs; a finally block resets it. While true, lookups
		/// return _TestModeInfo.GetResultValue instead of the normal fallbacks.
		/// </summary>
		internal static bool _TestModeInForm = false;
		internal static TestModeInfo _TestModeInfo;

		/// <summary>
		/// Default namespace. BuildNSP(GLOBAL, STRINGS) gives "GLOBAL-STRINGS", which the two-key
		/// indexers read.
		/// </summary>
		private const string GLOBAL = "GLOBAL";
		private const string STRINGS = "STRINGS";

		internal const string NamespaceCore = "Core";
		private const string TOOLTIP = "ToolTip";

		/// <summary>
		/// Prefix for the default in GetTranslations(key): key "Save" falls back to "#Save".
		/// </summary>
		public const string NOTFOUND = "#";
		/// <summary>
		/// Marks values that SaveItem wrote for a property the item did not yet have; LoadHelp
		/// strips it out again.
		/// </summary>
		internal const string SAVEMODE_PREFIX = "@";
		/// <summary>
		/// Joins path segments in Build and enum keys, e.g. "MainForm.btnOk" or "Color.Red".
		/// </summary>
		internal const char DELIM = '.';
		internal const char PROPERTY_DELIM = '#';

		/// <summary>
		/// Resource archive that the constructor registers from the assembly's directory.
		/// </summary>
		internal const string RELEASE_FILE = "resources.lrs";
		#endregion

		#region events
		/// <summary>
		/// Raised from the constructor before any field is set up, with a null sender.
		/// </summary>
		[Obsolete("Use 'InstanceCreating' event instead.")]
		public static event EventHandler<EventArgs> Initializing;
		protected static void OnInitializing(EventArgs e)
		{
			if (Initializing != null) Initializing(null, e);
		}

		/// <summary>
		/// Raised once per Load(LangRes), before the namespace loads and before any component or
		/// control is touched.
		/// </summary>
		public event EventHandler<ControlEventArgs> RootControlLoading;
		protected virtual void OnRootControlLoading(ControlEventArgs e)
		{
			if (RootControlLoading != null)
				RootControlLoading(this, e);
		}

		/// <summary>
		/// Handlers may change e.Lrsable; LoadControl acts on the changed value for this control
		/// and its children.
		/// </summary>
		public event EventHandler<LoadControlEventArgs> ControlLoading;
		protected virtual void OnControlLoading(LoadControlEventArgs e)
		{
			if (ControlLoading != null)
				ControlLoading(this, e);
		}

		/// <summary>
		/// Raised after the control's text, tooltips and reflected properties are applied, and
		/// carries the item used.
		/// </summary>
		public event EventHandler<ControlLoadedEventArgs> ControlLoaded;
		protected virtual void OnControlLoaded(ControlLoadedEventArgs e)
		{
			if (ControlLoaded != null)
				ControlLoaded(this, e);
		}

		public class LoadControlEventArgs : ControlEventArgs
		{
			private LRSOption _lrsable;

			public LoadControlEventArgs(Control control, LRSOption lrsable)
				: base(control)
			{
				_lrsable = lrsable;
			}

			public LRSOption Lrsable
			{
				get { return _lrsable; }
				set { _lrsable = value; }
			}
		}

		public class ControlLoadedEventArgs : ControlEventArgs
		{
			private LRSItem _item;

			public ControlLoadedEventArgs(Control control, LRSItem item) : base(control)
			{
				_item = item;
			}

			public LRSItem Item
			{
				get { return _item; }
			}
		}

		/// <summary>
		/// Raised on every LoadNamespaceInternal call, cache hits included. In save or test mode
		/// that means once per language for each lookup.
		/// </summary>
		public event EventHandler<NamespaceLoadedEventArgs> NamespaceLoaded;
		protected virtual void OnNamespaceLoaded(NamespaceLoadedEventArgs e)
		{
			if (NamespaceLoaded != null)
				NamespaceLoaded(this, e);
		}

		public class NamespaceLoadedEventArgs : EventArgs
		{
			private LRSNamespaceItem _namespace;

			public NamespaceLoadedEventArgs(LRSNamespaceItem @namespace)
			{
				_namespace = @namespace;
			}

			public LRSNamespaceItem Namespace
			{
				get { return _namespace; }
			}
		}
		#endregion

		#region singleton

		/// <summary>
		/// Collections and the default recipe are set before test mode, since the constructor ends
		/// by calling AddProvider, which uses them.
		/// </summary>
		private LRS()
		{
			OnInitializing(new EventArgs());
			_items = new Dictionary<Language, Dictionary<string, LRSNamespaceItem>>();
			_providers = new List<ILRSProvider>();
			_namespaces = new Dictionary<string, ILRSProvider>();
			_recipes = new Dictionary<string, Recipe>();

			_defaultRecipe = Recipe.DefaultRecipe;

			// If lrsmagic.ini exists next to this assembly, test mode turns on.
			string magicFile = IOTools.Build(IOTools.GetDir(Assembly.GetAssembly(typeof(LRS)).Location), "lrsmagic.ini");
			if (IOTools.Exists(magicFile))
			{
				_TestMode = true;
				_TestModeInfo = new TestModeInfo();
				// After trimming, lines starting with "#" are skipped; blank lines are kept. The
				// first kept line names an eTestMode member, and the second is the integer value
				// of a Language. For example, a comment line, a mode name, then "2" gives that
				// mode and (Language)2.
				string[] lines = File.ReadAllLines(magicFile);
				List<string> ll = new List<string>();
				string line;
				foreach (string li in lines)
				{
					line = li.Trim();
					if (!line.StartsWith("#"))
						ll.Add(line);
				}
				try
				{
					_TestModeInfo.Mode = (eTestMode)Enum.Parse(typeof(eTestMode), ll[0]);
					_TestModeInfo.Language = (Language)(int.Parse(ll[1]));

					_language = _TestModeInfo.Language;
				}
				catch (Exception e)
				{
					// A bad mode name, a bad number, or fewer than two kept lines lands here. Test
					// mode is switched off, _language keeps its value, and _TestModeInfo stays
					// set.
					MessageBox.Show(e.Message);
					_TestMode = false;
				}
				// The translator's window changes this info while the program runs.
				if (_TestMode)
					new TestModeForm(_TestModeInfo).Show();
			}

			{
				// The release archive is always registered, so it is the first provider unless
				// ClearProviders runs first. Save only writes when _providers[0] is a
				// DebugProvider.
				string res = Path.Combine(GetAssemblyDir(), RELEASE_FILE);

				AddProvider(new ZipProvider(res));
			}
		}
		#endregion

		#region public methods
		//REMOVE ALL, BE CAREFUL!!! 
		public void ClearProviders()
		{
			// Only the provider list and the namespace map are cleared. Items already in _items
			// and their recipes stay cached, so loaded namespaces keep serving their old values.
			_providers.Clear();
			_namespaces.Clear();
		}

		public void AddProvider(ILRSProvider p)
		{	
			AddProvider(p, _defaultRecipe);
		}

		/// <summary>
		/// Each provider's namespaces are read once, at registration. A duplicate is reported
		/// through Log.Fail and then overwritten by this provider, with this recipe.
		/// </summary>
		public void AddProvider(ILRSProvider p, Recipe r)
		{
			_providers.Add(p);
			
			foreach (string ns in p.GetNamespaces())
			{
				if (_namespaces.ContainsKey(ns))
				{
					Log.Fail("A namespace {0} is in more providers: {1}, {2}", ns, _namespaces[ns].GetType().Name, p.GetType().Name);
				}
				_namespaces[ns] = p;
				_recipes[ns] = r;
			}
		}
		#endregion

		#region private methods

		/// <summary>
		/// Uses the runtime type's assembly; help files and the release archive are looked up
		/// relative to it.
		/// </summary>
		private string GetAssemblyDir()
		{
			return Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location);
		}
		#endregion
		#region helper methods

		/// <summary>
		/// Unknown languages map to an empty string, 0 or Language.Empty. For example,
		/// LangToLrsID(Language.Japanese) returns "JP" and LangFromLCID(1033) returns English.
		/// </summary>
		public static string LangToSymbol(Language lang)
			=> LanguageInfos.TryGet(lang)?.Symbol ?? string.Empty;

		public static Language LangFromSymbol(string symbol)
			=> LanguageInfos.Values.FirstOrDefault(li => li.Symbol.Match(symbol, true, true, null))?.HarnessLangId ?? Language.Empty;

		public static int LangToLCID(Language lang)
			=> LanguageInfos.TryGet(lang)?.LanguageCodeId ?? 0;

		public static Language LangFromLCID(int lcid)
			=> LanguageInfos.Values.FirstOrDefault(li => li.LanguageCodeId == lcid)?.HarnessLangId ?? Language.Empty;

		public static string LangToLanguageCode(Language lang)
			=> LanguageInfos.TryGet(lang)?.LanguageCode ?? string.Empty;

		public static Language LangFromLanguageCode(string langCode)
			=> LanguageInfos.Values.FirstOrDefault(li => li.LanguageCode.Match(langCode, false, true, null))?.HarnessLangId ?? Language.Empty;

		public static string LangToLrsID(Language lang)
			=> LanguageInfos.TryGet(lang)?.LrsID ?? string.Empty;

		/// <summary>
		/// Example: "Core" becomes "Core-STRINGS", the namespace the indexers read for "Core".
		/// </summary>
		public static string GetStringNS(string ns)
		{
			return BuildNSP(ns, STRINGS);
		}

		/// <summary>
		/// Why a lookup fell back to the code default; GetDefaultValue picks the returned text from
		/// this.
		/// </summary>
		internal enum DefaultPurpose
		{
			NoLanguage = 0,
			NotInLrs = 1,
			Error = 2,
			Empty = 3
		}

		internal string GetDefaultValue(DefaultPurpose purpose, string defval, string ns, string id)
		{
			return GetDefaultValue(purpose, defval, new LRSedAttribute(ns, id));
		}

		/// <summary>
		/// Raises OnMissingTranslation for every fallback purpose, Error and Empty included, as
		/// long as an attribute is given.
		/// </summary>
		internal string GetDefaultValue(DefaultPurpose purpose, string defval, LRSedAttribute lrsAtt)
		{
			string res = GetDefaultValue(purpose, defval);
			if (OnMissingTranslation != null)
			{
				if (lrsAtt != null)
				{
					OnMissingTranslation(this, new EventArgs<LRSedAttribute>(lrsAtt));
				}
			}
			return res;
		}

		/// <summary>
		/// With RedPill set, fallbacks are tagged so gaps show up in the UI: NotInLrs with "OK"
		/// gives "#NOLRS# OK". Otherwise Empty gives "" and every other purpose returns the default
		/// as is.
		/// </summary>
		internal static string GetDefaultValue(DefaultPurpose purpose, string defval)
		{
			if (CommonFlags.RedPill)
			{
				switch (purpose)
				{
					case DefaultPurpose.NoLanguage: return "#DEFAULT# " + defval;
					case DefaultPurpose.NotInLrs: return "#NOLRS# " + defval;
					case DefaultPurpose.Error: return "#ERR# " + defval;
					case DefaultPurpose.Empty: return "#EMPTY# " + defval;
					default: return "#### " + defval;
				}
			}
			else
			{
				switch (purpose)
				{
					case DefaultPurpose.Empty: return String.Empty;
					default: return defval;
				}
			}
		}

		#endregion

		#region lrs methods
		/// <summary>
		/// Looks the id up as _items[lng][ns][id] and reads the given property, where null means
		/// the item's main value. A missing item falls back as NotInLrs, a null value as
		/// NoLanguage, and a blank value as Empty.
		/// </summary>
		public string GetStrUncoded(string ns, string id, string property, string defaultValue, Language lng)
		{
			LoadNamespace(ns, lng);

			if (ns == null || id == null)
				return GetDefaultValue(DefaultPurpose.Error, defaultValue, ns, id);

			// In DEBUG save mode, the default is written into the cache instead of being looked
			// up, so Save can persist it.
			if (CommonFlags.DEBUG && _SAVE_MODE && _SaveNextItem)
			{
				return SaveItem(ns, id, property, defaultValue, lng);
			}
			if (_items.ContainsKey(lng) && _items[lng].ContainsKey(ns) && _items[lng][ns].ContainsKey(id))
			{
				string s;
				LRSItem li = _items[lng][ns][id];
				s = li.GetValue(property);
				// During Load(LangRes) in test mode, the result comes from the translator info,
				// and the fallbacks below are skipped.
				if (_TestMode && _TestModeInForm)
				{
					return _TestModeInfo.GetResultValue(s, defaultValue, li, ns, property, _items);
				}

				if (s == null) return GetDefaultValue(DefaultPurpose.NoLanguage, defaultValue, ns, id);
				if (s.IsNullOrWhiteSpace()) return GetDefaultValue(DefaultPurpose.Empty, defaultValue, ns, id);

				return s;
			}
			return GetDefaultValue(DefaultPurpose.NotInLrs, defaultValue, ns, id);
		}

		/// <summary>
		/// Item-based variant used while loading controls. Save mode here does not need
		/// _SaveNextItem, and both null and empty values fall back as NoLanguage.
		/// </summary>
		private string GetStrUncoded(LRSItem li, string property, string defaultvalue, string ns)
		{
			if (CommonFlags.DEBUG && _SAVE_MODE)
			{
				return SaveItem(li, property, defaultvalue);
			}
			string s = li.GetValue(property);
			if (_TestMode && _TestModeInForm)
			{
				return _TestModeInfo.GetResultValue(s, defaultvalue, li, ns, property, _items);
			}

			if (string.IsNullOrEmpty(s)) return GetDefaultValue(DefaultPurpose.NoLanguage, defaultvalue, ns, li.ID);
			
			return s;
		}

		/// <summary>
		/// Builds display text for a key combination, such as "CTRL+S" for Keys.Control|Keys.S.
		/// Modifier labels come from GLOBAL-STRINGS keys with English defaults.
		/// </summary>
		public string ShortCut(Keys what)
		{
			LRS rs = Instance;
			if (what == Keys.None) return rs[GLOBAL,"None","None"];
			StringBuilder res = new StringBuilder();
			if (what.TestFlag(Keys.Control))
			{
				res.Append(rs["CTRL", "CTRL"] + "+");
				// Each modifier is XORed away once appended, so the switch sees only the key code.
				what ^= Keys.Control;
			}
			if (what.TestFlag(Keys.Shift))
			{
				res.Append(rs["SHIFT", "SHIFT"] + "+");
				what ^= Keys.Shift;
			}
			if (what.TestFlag(Keys.Alt))
			{
				res.Append(rs["ALT", "ALT"] + "+");
				what ^= Keys.Alt;
			}
			string s = "";

			// A modifier key pressed on its own returns just the modifier prefix, e.g. "CTRL+".
			// Arrows and digits use fixed text, Page Up/Down and Back come from Core-STRINGS, the
			// listed keys show "???", and any other key uses its enum name.
			switch (what)
			{
				case Keys.ShiftKey:
				case Keys.ControlKey:
				case Keys.Menu:
					return res.ToString();
				case Keys.Prior: s = rs[NamespaceCore, "Page_Up", "Page_Up"]; break;
				case Keys.Next: s = rs[NamespaceCore, "Page_Down", "Page_Down"]; break;
				case Keys.Back: s = rs[NamespaceCore, "Back", "Back"]; break;
				case Keys.Left: s = "Left arrow"; break;
				case Keys.Up: s = "Up arrow"; break;
				case Keys.Right: s = "Right arrow"; break;
				case Keys.Down: s = "Down arrow"; break;
				case Keys.D0: s = "0"; break;
				case Keys.D1: s = "1"; break;
				case Keys.D2: s = "2"; break;
				case Keys.D3: s = "3"; break;
				case Keys.D4: s = "4"; break;
				case Keys.D5: s = "5"; break;
				case Keys.D6: s = "6"; break;
				case Keys.D7: s = "7"; break;
				case Keys.D8: s = "8"; break;
				case Keys.D9: s = "9"; break;
				case Keys.Multiply: s = "*"; break;
				case Keys.Add: s = "Num +"; break;
				case Keys.Subtract: s = "Num -"; break;
				case Keys.Decimal: s = "Num ."; break;
				case Keys.Divide: s = "Num /"; break;
				case Keys.OemSemicolon: s = ";"; break;
				case Keys.OemPipe: s = "\\"; break;
				case Keys.OemCloseBrackets: s = "]"; break;
				case Keys.OemQuotes: s = "\""; break;
				case Keys.OemBackslash: s = "\\"; break;
				case Keys.OemMinus: s = "-"; break;
				case Keys.OemOpenBrackets: s = "["; break;
				case Keys.OemPeriod: s = "."; break;
				case Keys.OemQuestion: s = "?"; break;
				case Keys.Oemcomma: s = ","; break;
				case Keys.Oemplus: s = "+"; break;
				case Keys.Oemtilde: s = "~"; break;
				case Keys.Cancel:
				case Keys.Clear:
				case Keys.Capital:
				case Keys.Apps:
				case Keys.BrowserBack:
				case Keys.BrowserForward:
				case Keys.BrowserRefresh:
				case Keys.BrowserStop:
				case Keys.BrowserSearch:
				case Keys.BrowserFavorites:
				case Keys.BrowserHome:
				case Keys.Attn:
				case Keys.Crsel:
					s = "???"; break;
				case Keys.None:
				case Keys.Modifiers:
				case Keys.MButton:
				case Keys.LineFeed:
				case Keys.KanaMode:
				case Keys.JunjaMode:
				case Keys.FinalMode:
				case Keys.HanjaMode:
				case Keys.IMEConvert:
				case Keys.IMENonconvert:
				case Keys.IMEAccept:
				case Keys.IMEModeChange:
				case Keys.MediaNextTrack:
				case Keys.MediaPreviousTrack:
				case Keys.MediaStop:
				case Keys.MediaPlayPause:
				case Keys.LaunchMail:
				case Keys.LaunchApplication1:
				case Keys.LaunchApplication2:
				case Keys.EraseEof:
				case Keys.NoName:
				case Keys.KeyCode:
					s = "???"; break;
				case Keys.XButton1:
				case Keys.XButton2:
				case Keys.Pause:
				case Keys.Select:
				case Keys.Print:
				case Keys.Snapshot:
				case Keys.Sleep:
				case Keys.Separator:
				case Keys.VolumeMute:
				case Keys.VolumeDown:
				case Keys.VolumeUp:
				case Keys.SelectMedia:
				case Keys.Oem8:
				case Keys.ProcessKey:
				case Keys.Packet:
				case Keys.Play:
				case Keys.Zoom:
				case Keys.Pa1:
				case Keys.OemClear:
					s = "???"; break;
				default: s = what.ToString(); break;
			}
			res.Append(s);
			return res.ToString();
		}

		#endregion

		#region enum

		/// <summary>
		/// One entry per Language value except Empty. For Color.Red in "UI", each language reads
		/// key "Color.Red" from "UI-STRINGS", with "#Red" as the default.
		/// </summary>
		public IDictionary<Language, string> GetEnumTranslations<E>(string ns, E value)
		{
			return Enum<Language>.GetValues()
					.Where(language => !(language == Language.Empty))
					.ToDictionary(language => language, language => this[ns, GetEnumLRSKey(value), "#" + value.ToString(), language]);
		}

		public string GetEnumLRSKey<E>(E value)
		{
			return typeof(E).Name + DELIM + value.ToString();
		}
		
		public string GetEnum<E>(string ns, E value)
		{
			return this[ns, GetEnumLRSKey(value), "#" + value.ToString()];
		}

		public string GetEnum<E>(E value)
		{
			return GetEnum(GLOBAL, value);
		}

		/// <summary>
		/// A null value gives "". Enum.ToObject lets an underlying integer be passed: value 1
		/// resolves to the name of enumType's member 1, e.g. "Color.Green".
		/// </summary>
		public string GetEnum(string ns, System.Type enumType, object value)
		{
			if (value == null)
				return "";
			string eName = enumType.Name;
			string evName = Enum.ToObject(enumType, value).ToString();
			return this[ns, eName + DELIM + evName, PROPERTY_DELIM + evName];

		}
		#endregion

		#region overloads

		/// <summary>
		/// In test mode, reads come from the test-mode info and writes are dropped, so the
		/// translator's window controls the language.
		/// </summary>
		public Language Language 
		{
			get
			{
				if (_TestMode)
				{
					return LRS._TestModeInfo.Language;
				}
				else
				{
					return this._language;
				}
			}
			set
			{
				if (!_TestMode)
				{
					this._language = value;
				}
			}
		}

		public static IEnumerable<Language> Languages => LanguageInfos.Keys.AsEnumerable();

		/// <summary>
		/// Switching this on makes every later namespace load cover all languages. Saving also
		/// needs DEBUG.
		/// </summary>
		public bool SAVEMODE
		{
			get
			{
				return _SAVE_MODE;
			}
			set
			{
				_SAVE_MODE = value;
			}
		}
		public bool TestMode { get { return _TestMode; } }

		public event EventHandlerT<LRSedAttribute> OnMissingTranslation;

		/// <summary>
		/// Every indexer sets _SaveNextItem in DEBUG and reads from the namespace with "-STRINGS"
		/// appended. The forms without a namespace use GLOBAL.
		/// </summary>
		public string this[string key, string defaultValue]
		{
			//PUSH THE LAST ITEM, FOR GUI GENERATOR
			get
			{
				if (CommonFlags.DEBUG)
				{
					_SaveNextItem = true;
				}
				return GetStrCoded(BuildNSP(GLOBAL, STRINGS), key, defaultValue);
			}
		}

		public string this[string ns, string key, string defaultValue]
		{
			//PUSH THE LAST ITEM, FOR GUI GENERATOR
			get
			{
				if (CommonFlags.DEBUG)
				{
					_SaveNextItem = true;
				}
				string nsStrings = BuildNSP(ns, STRINGS);

				return GetStrCoded(nsStrings, key, defaultValue);
			}
		}

		public string this[string ns, (string key, string defaultValue) keyDefValue]
		{
			//PUSH THE LAST ITEM, FOR GUI GENERATOR
			get
			{
				if (CommonFlags.DEBUG)
				{
					_SaveNextItem = true;
				}
				string nsStrings = BuildNSP(ns, STRINGS);

				return GetStrCoded(nsStrings, keyDefValue.key, keyDefValue.defaultValue);
			}
		}

		/// <summary>
		/// The property form always uses the current Language property.
		/// </summary>
		public string this[string ns, string key, string property, string defaultValue]
		{
			//PUSH THE LAST ITEM, FOR GUI GENERATOR
			get
			{
				if (CommonFlags.DEBUG)
				{
					_SaveNextItem = true;
				}
				string nsStrings = BuildNSP(ns, STRINGS);
				return GetStrCoded(nsStrings, key, property, defaultValue, Language);
			}
		}

		public string this[string key, string defaultValue, Language lang]
		{
			//PUSH THE LAST ITEM, FOR GUI GENERATOR
			get
			{
				if (CommonFlags.DEBUG)
				{
					_SaveNextItem = true;
				}
				return GetStrCoded(BuildNSP(GLOBAL, STRINGS), key, defaultValue, lang);
			}
		}

		public string this[string ns, string key, string defaultValue, Language lang]
		{
			//PUSH THE LAST ITEM, FOR GUI GENERATOR
			get
			{
				if (CommonFlags.DEBUG)
				{
					_SaveNextItem = true;
				}

				string nsStrings = BuildNSP(ns, STRINGS);
				return GetStrCoded(nsStrings, key, defaultValue, lang);
			}
		}

		/// <summary>
		/// Loads both ns and ns-STRINGS in _language rather than the Language property. The loads
		/// create the cache entries, so in practice the result depends on whether key is in
		/// ns-STRINGS.
		/// </summary>
		public bool ContainsString(string ns, string key)
		{
			string nsStrings = BuildNSP(ns, STRINGS);
			LoadNamespace(ns, _language);
			LoadNamespace(nsStrings, _language);
			return _items.ContainsKey(_language) && _items[_language].ContainsKey(ns) && _items[_language][nsStrings].ContainsKey(key);
		}

		public bool ContainsString(string key)
		{
			const string ns = GLOBAL;
			string nsStrings = BuildNSP(GLOBAL, STRINGS);
			LoadNamespace(ns, _language);
			LoadNamespace(nsStrings, _language);
			return _items.ContainsKey(_language) && _items[_language].ContainsKey(ns) && _items[_language][nsStrings].ContainsKey(key);
		}

		public IDictionary<Language, string> GetTranslations(string key)
		{
			return GetTranslations(GLOBAL, key, NOTFOUND + key);
		}

		/// <summary>
		/// A null key returns null. Otherwise every language except Empty is looked up through the
		/// indexer, so each missing entry also fires OnMissingTranslation.
		/// </summary>
		public IDictionary<Language, string> GetTranslations(string ns, string key, string defaultValue)
		{
			return key == null
					 ? null
					 : Enum<Language>.GetValues()
						  .Where(language => !(language == Language.Empty))
						  .ToDictionary(language => language, language => this[ns, key, defaultValue, language]);
		}
		#endregion

		#region private helpers

		/// <summary>
		/// Turns the literal token "$N$" into a newline, so "Line1$N$Line2" becomes two lines.
		/// Every GetStrCoded overload ends here or in the item form below.
		/// </summary>
		private string GetStrCoded(string ns, string id, string property, string emptyval, Language lng)
		{
			return GetStrUncoded(ns, id, property, emptyval, lng).Replace(@"$N$", Environment.NewLine);
		}
		private string GetStrCoded(string ns, string id, string emptyval, Language lng)
		{
			return GetStrCoded(ns, id, null, emptyval, lng);
		}
		private string GetStrCoded(string ns, string id, string emptyval)
		{
			return GetStrCoded(ns, id, null, emptyval, Language);
		}

		private string GetStrCoded(LRSItem li, string emptyval, string ns)
		{
			return GetStrCoded(li, null, emptyval, ns);
		}
		private string GetStrCoded(LRSItem li, string property, string emptyval, string ns)
		{
			return GetStrUncoded(li, property, emptyval, ns).Replace(@"$N$", Environment.NewLine);
		}

		/// <summary>
		/// In save or test mode the namespace is loaded for every language, so the cache holds all
		/// of them for saving and for the translator. Only the requested language's item is
		/// returned, which is null if lng is not one of the table's languages.
		/// </summary>
		private LRSNamespaceItem LoadNamespace(string ns, Language lng)
		{
			LRSNamespaceItem lns = null;
			if (SAVEMODE || LRS._TestMode)
			{
				// ensure namespace for all languages
				foreach (Language lg in Languages)
				{
					if (lg == Language.Empty) continue;
					if (lg == lng)
					{
						lns = LoadNamespaceInternal(ns, lg);
					}
					else
					{
						LoadNamespaceInternal(ns, lg);
					}
				}
			}
			else
			{
				lns = LoadNamespaceInternal(ns, lng);
			}
			return lns;
		}

		/// <summary>
		/// On first use for a language and namespace, it creates the cache slots and fills them
		/// from the owning provider, if there is one. An unknown namespace stays cached as an empty
		/// item, so its provider is not asked again.
		/// </summary>
		private LRSNamespaceItem LoadNamespaceInternal(string ns, Language lng)
		{
			Dictionary<string, LRSNamespaceItem> l;
			if (!_items.ContainsKey(lng))
			{
				l = new Dictionary<string, LRSNamespaceItem>();
				_items[lng] = l;
			}
			else
			{
				l = _items[lng];
			}
			LRSNamespaceItem nsRoot;

			if (!l.TryGetValue(ns, out nsRoot))
			{
				nsRoot = new LRSNamespaceItem(ns);
				l[ns] = nsRoot;
				// A namespace that no provider gave a recipe for loads with the default one.
				if (!_recipes.ContainsKey(ns))
					_recipes[ns] = _defaultRecipe;

				if (_namespaces.ContainsKey(ns))
				{
					foreach (LRSItem li in _namespaces[ns].LoadNamespace(ns, lng))
					{
						nsRoot[li.ID] = li;
					}
				}
			}

			OnNamespaceLoaded(new NamespaceLoadedEventArgs(nsRoot));
			return nsRoot;
		}

		/// <summary>
		/// Joins the parts with '.', and an empty part still adds a separator: Build("", "Save")
		/// gives ".Save", which is how keys look for actions loaded through LoadActions.
		/// </summary>
		private static string Build(params string[] what)
		{
			StringBuilder res = new StringBuilder();
			foreach (string w in what)
			{
				res.Append(w);
				res.Append(DELIM);
			}
			res.Remove(res.Length - 1, 1);
			return res.ToString();
		}

		/// <summary>
		/// Namespace joining uses '-', unlike Build: ("Core", "STRINGS") gives "Core-STRINGS".
		/// </summary>
		private static string BuildNSP(string parent, string child)
		{
			return parent + "-" + child;
		}
		#endregion

		#region save mode

		/// <summary>
		/// Does nothing without a DebugProvider. It asserts DEBUG and save mode, loads every
		/// namespace the debug provider lists into the cache, then saves.
		/// </summary>
		public void Resave()
		{
			DebugProvider dbgProvider = _providers.EmptyIfNull().OfType<DebugProvider>().FirstOrDefault();

			if (dbgProvider == null) return;

			RedPillMod.Assert(CommonFlags.DEBUG && _SAVE_MODE, "dev.user", "LRS.Resave works only in DEBUG", true, false, false);

			dbgProvider.GetNamespaces().ForEach(ns => LoadNamespace(ns, this.Language));
			Save();
		}

		/// <summary>
		/// Writes only when the first provider is a DebugProvider, so one must be added after
		/// ClearProviders for this to take effect.
		/// </summary>
		public void Save()
		{
			if (CommonFlags.DEBUG && _SAVE_MODE && (_providers[0] is DebugProvider))
				(_providers[0] as DebugProvider).Save(_items);
		}

		private string SaveItem(string ns, string id, string property, string value, Language lng)
		{
			LRSNamespaceItem lns = LoadNamespace(ns, lng);
			return SaveItem(lns.GetItem(id), property, value);
		}

		private string SaveItem(LRSItem li, string property, string value)
		{
			string pv = value;
			if (!li.HasProperty(property))
				pv = SAVEMODE_PREFIX + value;
			li.SetValue(property, pv, false);
			return li.GetValue(property);
		}


		#endregion

		/// <summary>
		/// Returns Language.Empty when idxLang is not a defined Language value.
		/// </summary>
		private static Language LangFromIdx(int idxLang)
		{
			if (!Enum<Language>.IsDefined(idxLang)) return Language.Empty;

			return (Language)idxLang;
		}

		/// <summary>
		/// Items in alp.Actions that are not Action are skipped.
		/// </summary>
		public void LoadALP(ActionListProvider alp, string Namespace)
		{
			LoadActions(alp.Actions.OfType<Action>(), Namespace);
		}

		public void LoadActions(IEnumerable<Action> actions, string ns)
		{
			if (actions == null) return;
			foreach (Action act in actions)
			{
				LoadAction(null, act, "", ns);
			}
		}

		/// <summary>
		/// Without a LangRes, act.LRSable decides; with one, only LRSOption.Yes is accepted and
		/// Yes_Break is skipped. Keys are path plus action name, read from Namespace as given,
		/// without "-STRINGS". Empty texts are not looked up.
		/// </summary>
		private void LoadAction(LangRes rs, Action act, string path, string Namespace)
		{
			if (rs == null)
			{
				if (!act.LRSable) return;
			}
			else
			{
				if (rs.IsLrsable(act) != LRSOption.Yes) return;
			}

			string apath = Build(path, act.Name);

			if (CommonFlags.DEBUG)
			{
				_SaveNextItem = true;
			}
			if (act.Text != "")
			{
				// The shortcut text is appended after the translation, so it is never part of the
				// stored string.
				act.Text = GetStrCoded(Namespace, apath, act.Text) + (act.ShowShortcut ? ActionListProvider.GetShortcut(act) : "");
			}
			if (CommonFlags.DEBUG)
			{
				_SaveNextItem = true;
			}
			if (act.ToolTipText != "")
			{
				// The tooltip is read from the same key's "ToolTip" property.
				act.ToolTipText = GetStrCoded(Namespace, apath, TOOLTIP, act.ToolTipText, Language);
			}
		}

		//control
		public void Load(LangRes rs)
		{
			// A disabled LangRes is skipped. The flag set next stays on for the whole load and is
			// reset in finally, even if loading throws.
			if (!rs.Enabled) return;
			_TestModeInForm = true;
			try
			{
				// With no namespace set, the parent's CLR namespace is used and written back to
				// rs.
				if (rs.Namespace.IsNullOrEmpty())
				{
					rs.Namespace = rs.Parent.GetType().Namespace;
				}
				OnRootControlLoading(new ControlEventArgs(rs.Parent));
				LRSNamespaceItem ns = LoadNamespace(rs.Namespace, this.Language);
				// The root path is ControlClass or the parent type name. A button btnOk on
				// MainForm is then keyed "MainForm.btnOk".
				string path = rs.ControlClass.IsNullOrEmpty() ? rs.Parent.GetType().Name : rs.ControlClass;
				List<Component> extenderProviders = new List<Component>();
				LRSOption lrsable;
				// Components go first. ToolTips are only collected here, because LoadControl
				// applies them per control. Help providers, context menus, menus and actions are
				// loaded right away.
				foreach (Component c in rs.GetAllComponents())
				{
					lrsable = rs.IsLrsable(c);
					if ((lrsable == LRSOption.Yes) || (lrsable == LRSOption.Yes_Break))
					{
						if (c is ToolTip)
							extenderProviders.Add(c);
						else if (c is HelpProvider)
							LoadHelp(c as HelpProvider, path, rs.Namespace);
						else if (c is ContextMenuStrip)
						{
							ContextMenuStrip cms = c as ContextMenuStrip;
							LRSItem li = ns.GetItem(Build(path, cms.Name));
							LRSReflect.LoadProperties(cms,li, _recipes[ns.Namespace], rs);
						}
						else if (c is Menu && !(c is MenuItem))
						{
							Menu m = c as Menu;
							LRSItem li = ns.GetItem(Build(path, m.Name));
							LRSReflect.LoadProperties(m, li, _recipes[ns.Namespace], rs);
						}
						else if (c is Action)
							LoadAction(rs, c as Action, path, rs.Namespace);
					}
				}

				LoadControl(rs, rs.Parent, path, ns, extenderProviders);
			}
			finally
			{
				_TestModeInForm = false;
			}
		}
		#region helpers
		/// <summary>
		/// Break skips the control and all of its children. Yes applies this control, then
		/// recurses. Yes_Break applies it without recursing. No and other values only recurse, each
		/// child keyed as path plus child name.
		/// </summary>
		private void LoadControl(LangRes res, Control ctrl, string path, LRSNamespaceItem lni, List<Component> cmps)
		{
			LoadControlEventArgs e = new LoadControlEventArgs(ctrl, res.IsLrsable(ctrl));
			OnControlLoading(e);
			switch (e.Lrsable)
			{
				case LRSOption.Break: return;

				case LRSOption.Yes:
				case LRSOption.Yes_Break:
					{
						LRSItem li = lni.GetItem(path);
						ProcessExtenderProviders(ctrl, cmps, li, lni.Namespace);
						// Empty text is left alone, and so is the text of TextBox and ComboBox
						// controls.
						if (ctrl.Text != "")
							if (!(ctrl is TextBox) && !(ctrl is ComboBox))
								ctrl.Text = GetStrCoded(li, ctrl.Text, lni.Namespace);
						LRSReflect.LoadProperties(ctrl, li, _recipes[lni.Namespace], res);

						OnControlLoaded(new ControlLoadedEventArgs(ctrl, li));
						// Yes continues into the default branch to load the children.
						if(e.Lrsable != LRSOption.Yes_Break) { goto default; }
						break;
					}
				case LRSOption.No:
				default:
					foreach (Control nestedControl in ctrl.Controls)
						LoadControl(res, nestedControl, Build(path, nestedControl.Name), lni, cmps);
					break;
			}
		}
		/// <summary>
		/// Only ToolTip components do anything here; other extender components are passed over.
		/// </summary>
		private void ProcessExtenderProviders(Control c, IEnumerable<Component> cmp, LRSItem li, string ns)
		{
			foreach (Component comp in cmp)
			{
				if (comp is ToolTip)
					LoadToolTip(c, comp as ToolTip, li, ns);
			}
		}

		/// <summary>
		/// The translation is stored as the "ToolTip" property of the control's item. Controls
		/// without a tooltip are left out.
		/// </summary>
		private void LoadToolTip(Control ctrl, ToolTip tt, LRSItem li, string ns)
		{
			string tts = tt.GetToolTip(ctrl);
			if (tts != "")
			{
				tt.SetToolTip(ctrl, GetStrCoded(li, TOOLTIP, tts, ns));
			}
		}

		/// <summary>
		/// Reads "&lt;controlname&gt;.Help" from ns as given, defaulting to the current
		/// HelpNamespace. "@" is stripped and ".chm" added if missing. A value without "\Helps"
		/// goes under the assembly's Helps folder with the culture symbol: "Manual" in German
		/// becomes "Helps\Manualde-DE.chm".
		/// </summary>
		private void LoadHelp(HelpProvider hp, string controlname, string ns)
		{
			if (hp == null || String.IsNullOrEmpty(hp.HelpNamespace)) return;
			string s = GetStrCoded(ns, Build(controlname, "Help"), hp.HelpNamespace);
			if (s == null) return;
			s = s.Replace(SAVEMODE_PREFIX, "");
			if (!s.EndsWith(".chm")) s += ".chm";
			hp.HelpNamespace = s;
			if(!hp.HelpNamespace.Contains("\\Helps"))
			{
				hp.HelpNamespace = Path.Combine(GetAssemblyDir(), 
					"Helps\\" + s.Replace(".chm", LangToSymbol(Language) + ".chm"));
			}
			// if there is no help for specified language load English one
			if (!File.Exists(hp.HelpNamespace))
			{
				// If that file does not exist, the "EN" variant is used, e.g.
				// "Helps\ManualEN.chm", without checking that it exists.
				hp.HelpNamespace = Path.Combine(
					GetAssemblyDir(),
					"Helps\\" + s.Replace(".chm", "EN" + ".chm")
				);
			}
		}
		#endregion
	}
}
