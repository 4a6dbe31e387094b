/*
 * Defines a designer-visible command component that holds the display state of a UI command (text,
 * tooltip, image, enabled, visible) and its keyboard shortcut, and pushes each display change to
 * its ActionListProvider through UpdateAction. The provider link is set by the provider's
 * collection when the action is added, and until then changes are only stored. Click handling goes
 * through the Execute event: subscribers are kept in ExecuteHandlers, OnExec fans out to them, and
 * the provider hooks OnExec to the Click of each bound component. A designer places each
 * design-time instance into the host container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;


using System.Drawing;






using System.Windows.Forms;

using QUADATO.Harness.Common.Actions.Serializers;
using QUADATO.Harness.Common.Utils;


namespace QUADATO.Harness.Common.Actions
{
	/// <summary>
	/// Action to do.
	/// </summary>
	[DesignerSerializer(typeof(ActionSerializer), typeof(CodeDomSerializer))]
	[ToolboxItem(false)]
	[DesignTimeVisible(true)]
	[ToolboxBitmap(typeof(Action), "link_go.png"), DefaultEvent("Execute"), Designer(typeof(ActionPersisterDesigner))]
	public class Action : Component
	{
		private bool _enabled = true,
					 _visible = true;

		private string _text = "",
					   _tooltip = "",
					   _name = "";

		private bool _lrsable = true;

		private Image _img = null;

		private string _help = "";

		private Keys _shortCut = Keys.None;
		private string _mappedID;
		private bool _globalShortCut = false;

		private IContainer _container;

		private ActionAccess _shortCutAccess = ActionAccess.Release;

		/// <summary>
		/// Set by ActionCollection.Add, ActionList.Add and the collection editor; while null,
		/// property changes are stored but pushed nowhere.
		/// </summary>
		internal ActionListProvider _provider;

		public Action()
		{
			this.ShowShortcut = false;
		}
		public Action(IContainer c)
			: this()
		{
			c.Add(this);
		}
		/// <summary>
		/// Registers with the provider at once, so the provider link is set before the constructor
		/// returns; provider must not be null.
		/// </summary>
		public Action(string name,string text,ActionListProvider provider)
			: this()
		{
			this._name = name;
			this._text = text;
			provider.AddAction(this);
		}

		protected override void Dispose(bool disposing)
		{
			// Cleared first so that assigning a null Image below does not push a null image to
			// bound components through UpdateAction.
			_provider = null;

			this.Image?.Dispose();
			this.Image = null;

			this.ExecuteHandlers = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Does nothing until the action belongs to a provider; otherwise the provider refreshes
		/// every component bound to this action.
		/// </summary>
		public void UpdateAction()
		{
			if (this._provider != null) _provider.Update(this);
		}
		[Category("Action"), Description("Affected by LRS translate process?"), DefaultValue(true)]
		public bool LRSable
		{
			get { return _lrsable; }
			set { _lrsable = value; }
		}
		[Browsable(false)]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[Category("Action"), Description("Is this a global shorcut? (if not only run when parent control has focus)"), DefaultValue(false)]
		public bool GlobalShortCut
		{
			get { return _globalShortCut; }
			set { _globalShortCut = value; }
		}

		[Category("Action"), DefaultValue(true)]
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				UpdateAction();
				// Re-enabling drops any message left by Disable, so a later tooltip does not show
				// a stale reason.
				if ( value )
				{
					DisabledMessage = null;
				}
			}
		}
		[Category("Action"), DefaultValue(true)]
		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				UpdateAction();
			}
		}
		[Category("Action"), DefaultValue("")] 
		public string Text
		{
			get { return _text; }
			set
			{
				_text = value;
				UpdateAction();
			}
		}

		[Category("Action"), DefaultValue(false)]
		public bool ShowShortcut { get; set; }

		[Category("Action"), RefreshProperties(RefreshProperties.Repaint), Description("Lze nastavit jen v pripade ze Mappedaction je None."), DefaultValue(Keys.None)]
		public Keys ShortCut
		{
			// A mapped ID overrides the stored key: in the designer the shortcut reads as None,
			// and at run time it comes from ActionMappedKeyProvider, which gives None for an
			// unknown ID; _shortCut stays untouched and applies again once MappedAction is null.
			get
			{
				if ( _mappedID != null )
				{
					if ( ControlUtils.IsInDesigner() ) return Keys.None;
					return ActionMappedKeyProvider.GetKey(_mappedID);
				}
				return _shortCut;
			}
			set
			{
				_shortCut = value;
			}
		}
		[Category("Action"), RefreshProperties(RefreshProperties.Repaint), Description("Nastavi na systemovou klavesove mapovanou akci - rusi ShortCut"), DefaultValue(null)]
		public string MappedAction
		{
			get { return _mappedID; }
			set { _mappedID = value; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ActionListProvider Provider
		{
			get { return _provider; }
		}
		[Category("Action"), DefaultValue("")]
		public string ToolTipText
		{
			get { return _tooltip; }
			set
			{
				_tooltip = value;
				UpdateAction();
			}
		}

		[Category("Action"), DefaultValue(null)]
		public Image Image
		{
			get { return _img; }
			set
			{
				_img = value;
				UpdateAction();
			}
		}

		[Category("Action"), DefaultValue("")]
		public string HelpTopic
		{
			get { return _help; }
			set { _help = value; }
		}


		[Category("Action"), DefaultValue(ActionAccess.Release)]
		public ActionAccess ShortCutAccess
		{
			get { return _shortCutAccess; }
			set { _shortCutAccess = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DisabledMessage { get; set; }

		/// <summary>
		/// Order matters: Enabled=false pushes an update but leaves the message alone (only true
		/// clears it), then the message is stored, and reassigning ToolTipText triggers a second
		/// UpdateAction so tooltips built by the provider can include it.
		/// </summary>
		public void Disable( string disableMessage )
		{
			this.Enabled = false;
			this.DisabledMessage = disableMessage;
			this.ToolTipText = this.ToolTipText;
		}

		/// <summary>
		/// Called from bound components' Click and from shortcuts; does nothing when no handler is
		/// subscribed.
		/// </summary>
		internal void OnExec(object sender, EventArgs e)
		{
			this.ExecuteHandlers?.Invoke(sender, e);
		}

		internal EventHandler ExecuteHandlers;

		/// <summary>
		/// Both accessors rerun AddExecuteTarget, which unhooks and rehooks OnExec on each bound
		/// component, so each component keeps one OnExec subscription however many handlers are
		/// added.
		/// </summary>
		public event EventHandler Execute
		{
			add
			{
				this.ExecuteHandlers += value;
				this._provider?.AddExecuteTarget(this);
			}
			remove
			{
				this.ExecuteHandlers -= value;
				this._provider?.AddExecuteTarget(this);
			}
		}

		/// <summary>
		/// Setting this also adds the action to the given container; a null value throws.
		/// </summary>
		[Browsable(false)]
		public IContainer CParent { get { return _container; } set { _container = value; value.Add(this); } }

		/// <summary>
		/// Shows the effective shortcut, so a mapped action prints the key resolved from
		/// ActionMappedKeyProvider.
		/// </summary>
		public override string ToString()
		{
			return $"{this.Name} [{ShortCut.ToString()}]";
		}

	}

	/// <summary>
	/// Design-time hook that puts each new action into the designer host's container through
	/// CParent, throwing when the host has no container.
	/// </summary>
	internal class ActionPersisterDesigner : ComponentDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			Action obj = base.Component as Action;
			IContainer container = (this.GetService(typeof(IDesignerHost)) as IDesignerHost).Container;
			if ( container == null )
				throw new System.ApplicationException("must have a container");
			obj.CParent = container;
		}
	}
}
