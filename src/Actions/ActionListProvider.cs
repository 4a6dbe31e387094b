/*
 * Extender component that binds Action objects to buttons, tool strip items and DotNetBar items,
 * adding an Action property to each in the designer. It keeps two maps, component to action and
 * action to its components, and uses them in Update to copy an action's text, state, image and
 * tooltip onto its components and to hook the action's OnExec to their Click events. After
 * initialization EndInit refreshes and wires all actions, then InitKeys builds a shortcut table
 * and listens to the owning form's KeyDown, so shortcuts run actions while the provider is
 * Enabled. Event wiring can be replaced through SetEventProvider.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Linq;




using System.Reflection;

using System.Windows.Forms;

using QUADATO.Harness.Common.Actions.Designers;
using QUADATO.Harness.Common.Actions.Serializers;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.Utils;

namespace QUADATO.Harness.Common.Actions
{

	[ProvideProperty("Action", typeof(IComponent))]
	[DesignerSerializer(typeof(ActionListProviderSerializer), typeof(CodeDomSerializer))]
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[Designer(typeof(ActionListProviderDesigner))]
	[ToolboxBitmap(typeof(ActionListProvider), "page_link.png")]
	public class ActionListProvider : Component, IExtenderProvider, ISupportInitialize
	{
		#region Neverejne casti

		/// <summary>
		/// Two-way binding state kept in step by SetAction and RemoveAction(IComponent): each
		/// component maps to one action, each action lists its components.
		/// </summary>
		private Dictionary<IComponent, Action> _componentActionDict = new Dictionary<IComponent, Action>();
		private Dictionary<Action, List<IComponent>> _actionComponentsDict = new Dictionary<Action, List<IComponent>>();


		/// <summary>
		/// Shortcut table filled by BuildKeys; for a duplicate key the first action in collection
		/// order wins.
		/// </summary>
		private Dictionary<Keys, Action> _keyDict = new Dictionary<Keys, Action>();

		/// <summary>
		/// Keys OnFormKeyDown currently ignores; only the keys matter, each value repeats its key.
		/// </summary>
		private Dictionary<Keys, Keys> _suspendedKeys = new Dictionary<Keys, Keys>();

		private ActionCollection _actionsCollection = new ActionCollection();

		#endregion

		//***************************************
		//
		// V  Instance
		//
		private ActionListProvider.SetActionEventDelegate _setEventMethod;
		private string _instanceName = "alp";

		private bool _checkKeys = true;
		private bool _enabled;
		private Control _parent;
		private Form _keyForm;
		private bool _keyDownAttached;
		private bool _visibilityAttached;
		private IContainer components;

		/// <summary>
		/// Controls whose focus allows non-global shortcuts; the byte values carry nothing, so the
		/// dictionary works as a set.
		/// </summary>
		private Dictionary<Control, byte> _shortCutCtrls;


		//***************************************
		//
		// V  Constructor
		//
		public ActionListProvider()
		{
			InitInstance();
		}
		public ActionListProvider(IContainer container) : this()
		{
			container.Add(this);
		}
		/// <summary>
		/// Links the action collection back to this provider so actions added later get it, and
		/// installs the default Click wiring.
		/// </summary>
		private void InitInstance()
		{
			this.InitializeComponent();

			this._actionsCollection.Provider = this;
			this._setEventMethod = this.InnerActionEventSetup;
			this._shortCutCtrls = new Dictionary<Control, byte>();
		}
		/// <summary>
		/// Unhooks form and parent events, disposes every owned action, then detaches and drops the
		/// collection.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this._setEventMethod = null;
			this._keyDict?.Clear();
			this._componentActionDict?.Clear();
			this._actionComponentsDict?.Clear();
			this._shortCutCtrls?.Clear();
			this._suspendedKeys?.Clear();

			if (this._keyForm != null )
			{
				this._keyForm.KeyDown -= new KeyEventHandler(OnFormKeyDown);
			}
			this._keyForm = null;
			if (this._parent != null)
			{
				this._parent.VisibleChanged -= OnParentVisibleChanged;
			}
			this._parent = null;

			if (this._actionsCollection != null)
			{
				foreach (Action a in this._actionsCollection)
				{
					a.Dispose();
				}
				this._actionsCollection.Provider = null;
				this._actionsCollection.Clear();
				this._actionsCollection = null;
			}

			components?.Dispose();
			components = null;

			base.Dispose(disposing);
		}

		#region Implementace rozsriujicich interfaces a komponenty
		// implementace extender provider
		public bool CanExtend(object extendee)
		{
			// Decides which components get the Action extender property; DotNetBar items are
			// recognised by type name through reflection.
			return (extendee is ButtonBase) || (extendee is ToolStripItem) || (this.IsDotnetbarItem(extendee));
		}
		private bool IsDotnetbarItem(object x)
		{
			// Walks the base types because DotNetBar items can derive from BaseItem through
			// several levels.
			foreach (Type t in ReflectionUtils.IterateBaseTypes(x.GetType()))
				if (t.FullName.Contains("DotNetBar.BaseItem")) return true;
			return false;
		}

		public void BeginInit()
		{
		}
		#endregion



		/// <summary>
		/// Nastarti eventy v klavesove zkratce - po instancovani.
		/// </summary>
		public void InitKeys()
		{
			// Runs at most once after a successful attach; the form is the parent itself or the
			// form containing it, and with no form nothing is attached.
			if (this._keyDownAttached || this._visibilityAttached) return;

			Form f = this._parent as Form;
			if (f != null)
			{
				this._keyForm = f;
			}
			else if (this._parent != null)
			{
				this._keyForm = this._parent.FindForm();
			}
			if (this._keyForm == null) return;
			if (this._parent != null)
			{
				// The parent counts as a focus target for non-global shortcuts.
				if (!this._shortCutCtrls.ContainsKey(this._parent))
					this._shortCutCtrls.Add(this._parent, 0);
			}
			if (this._checkKeys)
			{
				// The table is built without clearing, so entries from an earlier BuildKeys call
				// stay.
				this.BuildKeys(false);
				if (!ControlUtils.IsInDesigner())
				{
					if (this._keyForm != null)
					{
						// KeyPreview lets the form see key presses before the focused child does,
						// so shortcuts fire from any control.
						this._keyForm.KeyPreview = true;

						this._keyForm.KeyDown += this.OnFormKeyDown;
						this._keyDownAttached = true;
					}
					else
					{
						this._visibilityAttached = true;
						if (this._parent != null) this._parent.VisibleChanged += OnParentVisibleChanged;
					}
				}
			}
		}
		/// <summary>
		/// Called after all properties are set, so actions and bindings are complete before they
		/// are pushed to components and the key table is built.
		/// </summary>
		public void EndInit()
		{
			foreach (Action A in this.Actions)
			{
				Update(A);
				AddExecuteTarget(A);
			}

			InitKeys();
		}

		private void OnFormKeyDown(object sender, KeyEventArgs e)
		{
			// Shift pressed on its own is ignored.
			if (e.KeyData == (Keys.ShiftKey | Keys.Shift))
				return;
			// Checks in order: provider enabled, key mapped, key not suspended, action enabled.
			// Example: Ctrl+S mapped to a non-global action runs only when one of the shortcut
			// controls itself holds focus, since Focused is false for a container whose child has
			// focus.
			if (this.Enabled)
			{
				if (this._keyDict.ContainsKey(e.KeyData))
				{
					if (!this._suspendedKeys.ContainsKey(e.KeyData))
					{
						Action A = this._keyDict[e.KeyData];
						if (!A.Enabled) return;
						// Global shortcuts run whatever has focus and mark the key handled.
						if (A.GlobalShortCut)
						{
							A.OnExec(sender, e);
							e.Handled = true;
							return;
						}
						else
						{
							foreach (Control C in this._shortCutCtrls.Keys)
							{
								if (C.Focused)
								{
									A.OnExec(sender, e);
									// SuppressKeyPress also sets Handled and drops the KeyPress
									// that would follow.
									e.SuppressKeyPress = true;
									return;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deferred hookup: attaches KeyDown once, then detaches itself from VisibleChanged.
		/// </summary>
		private void OnParentVisibleChanged(object sender, EventArgs e)
		{
			if (this._keyForm != null)
			{
				this._keyForm.KeyPreview = true;
				if (!this._keyDownAttached)
				{
					this._keyForm.KeyDown += new KeyEventHandler(this.OnFormKeyDown);
				}

				this._parent.VisibleChanged -= new EventHandler(this.OnParentVisibleChanged);
				this._keyDownAttached = true;
			}
		}
		#region Property interface

		[DefaultValue("alp")]
		public string InstanceName { get { return _instanceName; } set { _instanceName = value; } }

		[Category("Actions"), Description("Povoleny a aktivni pro sledovani klaves. Mel by zustat false pro dynamicky nahravane controlky do UIProvidera."), DefaultValue(false)]
		public bool Enabled { get { return _enabled; } set { _enabled = value; } }

		[Category("Actions"), Description("Seznam akci")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(ActionCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ActionCollection Actions => _actionsCollection;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control Parent
		{
			get { return _parent; }
			set
			{
				_parent = value;
			}
		}

		[Category("Actions"), Description("Ma vyvolavat akce na zaklade Klavesove zkratky?"), DefaultValue(true)]
		public bool CheckKeys
		{
			get { return _checkKeys; }
			set { _checkKeys = value; }
		}

		public void SuspendShortCut( Keys K )
		{
			if ( this._checkKeys )
			{
				this._suspendedKeys[K] = K;
			}
		}

		public void ReAllowShortCut( Keys K )
		{
			if ( this._checkKeys )
			{
				this._suspendedKeys.Remove( K );
			}
		}

		/// <summary>
		/// Finds the action by MappedAction, taking the first match in collection order; the
		/// provider's own Enabled must also be true.
		/// </summary>
		public void ExecuteAction( string mapableAction, object sender = null, EventArgs eArgs = null )
		{
			if ( !this.Enabled ) return;
			//pokud je Action null/nenajdena/disablovana, nic neudela
			Action a = this.Actions.ToEnumerable<Action>().FirstOrDefault( item => item.MappedAction == mapableAction );
			if ( a == null || !a.Enabled ) return;
			//pokud sender nebo eArgs je null, da se this/emptyEventArgs
			a.OnExec( sender ?? this, eArgs ?? EventArgs.Empty);
		}

		/// <summary>
		/// Getter half of the extender property; null for components with no binding.
		/// </summary>
		public Action GetAction(IComponent cmp)
		{
			if (this._componentActionDict.ContainsKey(cmp))
				return this._componentActionDict[cmp];
			else
				return null;
		}


		public void AddAction(Action A)
		{
			Actions.Add(A);
		}

		public void RemoveAction(Action A)
		{
			this.Actions.Remove(A);
		}

		public void AddActions(params Action[] actions)
		{
			foreach (Action A in actions)
				this.Actions.Add(A);
		}

		public void AddNewAction()
		{
			Action a = new Action();

			AddAction(a);
		}

		/// <summary>
		/// Passing null restores the built-in wiring; later unhooking also goes through whichever
		/// delegate is current.
		/// </summary>
		public void SetEventProvider(SetActionEventDelegate actionEventDelegate)
		{
			if (actionEventDelegate != null)
			{
				this._setEventMethod = actionEventDelegate;
			}
			else
			{
				this._setEventMethod = InnerActionEventSetup;
			}
		}
		#endregion

		/// <summary>
		/// Returns null, not an empty sequence, for an action never bound; after its last component
		/// is unbound the list stays, empty.
		/// </summary>
		public IEnumerable<IComponent> GetComponents(Action act)
		{
			if (!this._actionComponentsDict.ContainsKey(act))
				return null;
			else
				return this._actionComponentsDict[act];
		}

		/// <summary>
		/// Setter half of the extender property: any existing binding of the component is dropped
		/// first, so Dictionary.Add below never sees a duplicate key, and null only unbinds. Then
		/// the action's state is pushed and its Click wiring renewed.
		/// </summary>
		public void SetAction(IComponent component, Action action)
		{
			RemoveAction(component);

			if (action == null)
				return;

			if (!this._actionComponentsDict.ContainsKey(action))
				this._actionComponentsDict[action] = new List<IComponent>();

			this._componentActionDict.Add(component, action);
			this._actionComponentsDict[action].Add(component);

			Update(action);

			AddExecuteTarget(action);
		}

		private void RemoveAction(IComponent component)
		{
			if (!this._componentActionDict.ContainsKey(component))
				return;

			Action a = this._componentActionDict[component];
			// Unhooks before leaving the maps, because RemoveExecuteTarget only acts on components
			// still listed for the action.
			this.RemoveExecuteTarget(a, component);

			this._componentActionDict.Remove(component);

			this._actionComponentsDict[a].Remove(component);
		}
		/// <summary>
		/// The tooltip is the action's text followed by the shortcut, plus the disabled message on
		/// a new line only when the provider itself is disabled and a message is set.
		/// </summary>
		internal string GetTooltip(Action action)
		{
			string res = ActionListProvider.GetShortcut(action);
			if (!this.Enabled && !String.IsNullOrEmpty(action.DisabledMessage))
				return action.ToolTipText + res + System.Environment.NewLine + action.DisabledMessage;
			return action.ToolTipText + res;
		}

		internal static string GetShortcut(Action a)
		{
			// Key names come from the LRS singleton; no shortcut gives an empty suffix.
			if (a.ShortCut != Keys.None)
				return "  [" + Singleton<LRS>.Instance.ShortCut(a.ShortCut) + "]";
			return "";
		}

		/// <summary>
		/// Pushes the action's state to each bound component by kind: nested actions get Enabled
		/// and Visible, controls get state and text and an image only where none is set, tool strip
		/// items also get the tooltip, and other components are set by reflection when their type
		/// name matches DotNetBar types.
		/// </summary>
		internal void Update(Action action)
		{
			if(this._actionComponentsDict.ContainsKey(action))
			{
				foreach(IComponent ic in this._actionComponentsDict[action])
				{
					if(ic is Action)
					{
						(ic as Action).Enabled = action.Enabled;
						(ic as Action).Visible = action.Visible;
					}

					if(ic is Control)
					{
						Control c = (ic as Control);

						c.Enabled = action.Enabled;
						c.Visible = action.Visible;
						c.Text = action.Text;
						ButtonBase b = ic as ButtonBase;
						if(b!=null && b.Image == null)
						{
							b.Image = action.Image;
						}
						// ButtonX tooltip and image are set through reflection; this image is set
						// even when the button already has one, unlike plain buttons.
						Type t = ReflectionUtils.IterateTypes(ic.GetType()).FirstOrDefault(typ => typ.FullName != null && typ.FullName.Contains("DotNetBar.ButtonX"));
						if ( t != null )
						{
							t.GetProperty( "Tooltip" )?.SetValue( ic, GetTooltip( action ), null );
							t.GetProperty( "Image" )?.SetValue( ic, action.Image, null );
						}
					}
					else if (ic is ToolStripItem)
					{
						ToolStripItem i = (ic as ToolStripItem);

						i.Enabled = action.Enabled;
						i.Visible = action.Visible;
						i.Text = action.Text;

						if(i.Image == null)
						{
							// Filled only when the item has neither its own image nor an
							// image-list index, so a picture set in the designer wins.
							if (i.ImageIndex < 0) 
								i.Image = action.Image;
						}

						i.ToolTipText = this.GetTooltip(action);
					}
					else
					{
						Type cmpt = ic.GetType();

						// Walks the type chain: a ComboBoxItem match ends the walk, while BaseItem
						// and ButtonItem or LabelItem matches can both apply at different levels.
						// Properties are looked up on the concrete type and skipped when absent.
						foreach (Type t in ReflectionUtils.IterateTypes(cmpt))
						{
							if (t.FullName != null && t.FullName.Contains("DotNetBar.ComboBoxItem"))
							{
								cmpt.GetProperty("Enabled")?.SetValue(ic, action.Enabled, null);
								cmpt.GetProperty("Visible")?.SetValue(ic, action.Visible, null);
								cmpt.GetProperty("Tooltip")?.SetValue(ic, GetTooltip(action), null);
								var ci = cmpt.GetProperty("Caption");
								if (ci == null) break;
								ci.SetValue(ic, action.Text, null);
								break;
							}
							if (t.FullName != null && t.FullName.Contains("DotNetBar.BaseItem"))
							{
								cmpt.GetProperty("Enabled")?.SetValue(ic, action.Enabled, null);
								cmpt.GetProperty("Visible")?.SetValue(ic, action.Visible, null);
								cmpt.GetProperty("Text")?.SetValue(ic, action.Text, null);
								cmpt.GetProperty("Tooltip")?.SetValue(ic, GetTooltip(action), null);
							}
							// The image is pushed only when ImageIndex is negative, that is, no
							// image-list picture is chosen.
							if (t.FullName != null && (t.FullName.Contains("DotNetBar.ButtonItem") || t.FullName.Contains("DotNetBar.LabelItem")))
							{
								object imgindex = cmpt.GetProperty("ImageIndex")?.GetValue(ic, null);
								if (imgindex != null && (int)imgindex < 0)
								{
									cmpt.GetProperty("Image")?.SetValue(ic, action.Image, null);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes and re-adds OnExec on each bound component, so repeated calls leave one
		/// subscription each.
		/// </summary>
		internal void AddExecuteTarget(Action action)
		{
			if(this._actionComponentsDict.ContainsKey(action))
			{
				foreach(IComponent ic in this._actionComponentsDict[action])
				{
					this.RemoveExecuteTarget(action, ic);

					this._setEventMethod(ic, action, action.OnExec, true);
				}
			}
		}

		/// <summary>
		/// A new delegate for the same method and target compares equal, so eh unhooks the one
		/// added in AddExecuteTarget; components not bound to the action are skipped.
		/// </summary>
		internal void RemoveExecuteTarget(Action action, IComponent component)
		{
			// The items are wired to OnExec, which runs every handler of the action.
			EventHandler eh = action.OnExec;
			if(this._actionComponentsDict.ContainsKey(action))
			{
				if(this._actionComponentsDict[action].Contains(component))
				{
					this._setEventMethod(component, action, eh, false);
				}
			}
		}

		
		/// <summary>
		/// Default wiring: ButtonBase and ToolStripItem Click directly, DotNetBar items through
		/// their Click event by reflection; other component types and a null handler are ignored.
		/// </summary>
		private void InnerActionEventSetup(IComponent component, Action action, EventHandler eventHandler, bool on)
		{
			Type t = component.GetType();

			if (eventHandler == null)
				return;

			if (on)
			{
				if (component is ButtonBase)
				{
					(component as ButtonBase).Click += eventHandler;
					return;
				}
				if(component is ToolStripItem)
				{
					(component as ToolStripItem).Click += eventHandler;
					return;
				}

				if (this.IsDotnetbarItem(component))
				{
					t.GetEvent("Click").AddEventHandler(component, eventHandler);
					return;
				}

			}
			else
			{
				if (component is ButtonBase)
				{
					(component as ButtonBase).Click -= eventHandler;
					return;
				}
				if(component is ToolStripItem)
				{
					(component as ToolStripItem).Click -= eventHandler;
					return;
				}
				if (this.IsDotnetbarItem(component))
				{
					t.GetEvent("Click").RemoveEventHandler(component, eventHandler);
					return;
				}
			}
		}
		#region Shortcuts
		/// <summary>
		/// called only be generated code
		/// </summary>
		public void AddShortcutControl(Control control) // ! LEAVE IT PUBLIC - USED IN GENERATED CODE 
		{
			// Null is ignored and a control is added only once.
			if (control == null) return;
			if (!this._shortCutCtrls.ContainsKey(control)) // contain so adds itself only once
				this._shortCutCtrls.Add(control, 0);
		}

		public void RemoveShortcutControl(Control control)
		{
			if (control == null) return;
			if (this._shortCutCtrls.ContainsKey(control))
				this._shortCutCtrls.Remove(control);
		}
		/// <summary>
		/// called only in InitKeys()
		/// </summary>
		public void BuildKeys(bool clear)
		{
			// With clear=false only keys not yet present are added and existing entries stay; pass
			// true to rebuild after shortcuts change.
			if (clear)
				this._keyDict.Clear();
			foreach (Action A in Actions)
			{
				if (A.ShortCut != Keys.None && !this._keyDict.ContainsKey(A.ShortCut))
				{
					// Actions whose ShortCutAccess is not Release get a key only while RedPillMod
					// is active.
					if (A.ShortCutAccess == ActionAccess.Release || RedPillMod.IsActive == true)
					{
						this._keyDict.Add(A.ShortCut, A);
					}
				}
			}
		}
		#endregion
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Signature for custom Click wiring: component, action, handler, and true to hook or false
		/// to unhook.
		/// </summary>
		public delegate void SetActionEventDelegate(IComponent ic, Action a, EventHandler hndl, bool On);

	}
}
