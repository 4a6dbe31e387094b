/*
 * Lets designers mark which components on a form take part in the LRS language-resource system,
 * and hands the form to that system at run time. LangRes is an extender provider: it adds an
 * "LRSable" property to other components in its container and keeps each value in a dictionary.
 * LangResPersisterDesigner runs when the component is placed on a design surface and fills in
 * Parent, ControlClass and Namespace from the root form. At run time the form's ISupportInitialize
 * sequence ends in EndInit, which flips the defaults GetLRSable returns and passes the instance to
 * the LRS singleton's Load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using QUADATO.Harness.Common.Actions;
using QUADATO.Harness.Common.Utils;

namespace QUADATO.Harness.Common.LrsSystem
{
    /// <summary>
    /// By the extender-provider naming pattern, this attribute binds the designer's "LRSable"
    /// property to the GetLRSable/SetLRSable pair below.
    /// </summary>
    [ProvideProperty("LRSable", typeof(IComponent))]
    [Designer(typeof(LangResPersisterDesigner))]
    [ToolboxBitmapAttribute(typeof(LangRes), "application_form_edit.png")]
    [ToolboxItem(true)]
    public class LangRes : Component, IExtenderProvider, ISupportInitialize
    {
        /// <summary>
        /// Holds only the components whose value was set through SetLRSable; any other component
        /// gets a default computed in GetLRSable.
        /// </summary>
        private Dictionary<object, LRSOption> _vals;
        private Control _Parent = null;
        private string _Namespace = "";
        private string _ControlClass;
        /// <summary>
        /// Stays false until EndInit runs outside the designer, and changes which default
        /// GetLRSable returns for unregistered components.
        /// </summary>
        private bool _InitEnded = false;
        private System.ComponentModel.IContainer components;

        public LangRes()
        {
            InitializeComponent();
            _vals = new Dictionary<object, LRSOption>();
            Enabled = true;
        }

        public LangRes(System.ComponentModel.IContainer container)
        {
            // Adding itself to the container sites the component, which is what gives FindALP a
            // Container to search.
            container.Add(this);

            InitializeComponent();
            _vals = new Dictionary<object, LRSOption>();
            Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The dictionary is cleared and the parent reference dropped only on an explicit
            // Dispose(true) call, not when called from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
                _vals.Clear();
                _Parent = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Refuses any component that already has an action in the container's ActionListProvider,
        /// as well as LangRes and ActionListProvider instances themselves; every other IComponent
        /// is accepted.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            //if container has an actionlistprovider we can not lrs
            ActionListProvider alp = FindALP();
            // If the extendee is not an IComponent, the "as" cast hands null to GetAction.
            if (alp != null)
                if (alp.GetAction(extendee as IComponent) != null)
                    return false;

            return (extendee is IComponent && !(extendee is LangRes ||
                /*excludes Actionlistprovider from lrsable */ extendee is ActionListProvider));
        }

        /// <summary>
        /// Returns the first ActionListProvider in container order, or null when there is none.
        /// </summary>
        private ActionListProvider FindALP()
        {
            foreach (IComponent c in Container.Components)
                if (c is ActionListProvider)
                    return c as ActionListProvider;
            return null;
        }

        /// <summary>
        /// A null component counts as Yes; one that cannot be extended counts as No; otherwise the
        /// stored or default value from GetLRSable is used.
        /// </summary>
        public LRSOption IsLrsable(IComponent c)
        {
            if (c == null)
                return LRSOption.Yes;
            else
                if (CanExtend(c))
                    return GetLRSable(c);
                return LRSOption.No;
        }

        [DefaultValue(true)]
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Overwrites any earlier value for the same component, because the indexer replaces
        /// existing keys.
        /// </summary>
        public void SetLRSable(IComponent ctr, LRSOption val)
        {
            _vals[ctr] = val;
        }

        /// <summary>
        /// For a component with no stored value: after EndInit it is Break, whatever its type;
        /// before EndInit a ComboBox or TextBox is Break and anything else is Yes. For example, an
        /// unregistered Label gives Yes while the designer serializes, but Break when queried after
        /// EndInit.
        /// </summary>
        public LRSOption GetLRSable(IComponent ctr)
        {
            if (!_vals.ContainsKey(ctr))
            {
                if (_InitEnded)
                    return LRSOption.Break;
                else
                    if (ctr is ComboBox || ctr is TextBox)
                        return LRSOption.Break;
                    else
                        return LRSOption.Yes;
            }
            else
                return _vals[ctr];

        }

        /// <summary>
        /// Defaults to true, matching the DefaultValue attribute on CallInEndInit, so EndInit calls
        /// Load unless the form turns it off.
        /// </summary>
        private bool _callInEndInit = true;

        /// <summary>
        /// Hidden from the property grid; LangResPersisterDesigner sets it to the root control.
        /// </summary>
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public Control Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                _Parent = value;
            }
        }

        public string Namespace
        {
            get
            {
                return _Namespace;
            }
            set
            {
                _Namespace = value;
            }
        }

        [DefaultValue(true)]
        public bool CallInEndInit
        {
            get
            {
                return _callInEndInit;
            }
            set
            {
                _callInEndInit = value;
            }
        }

        public string ControlClass
        {
            get
            {
                return _ControlClass;
            }
            set { _ControlClass = value; }
        }

        public void BeginInit()
        {
        }

        /// <summary>
        /// In the designer this returns before anything changes, so _InitEnded stays false and Load
        /// is never called there.
        /// </summary>
        public void EndInit()
        {
            if (ControlUtils.IsInDesigner())
            {
                return;
            }

            _InitEnded = true;

            if (_callInEndInit)
            {
                // Load receives this instance, with its Parent, Namespace, ControlClass and stored
                // options.
                Singleton<LRS>.Instance.Load(this);
            }
        }

        /// <summary>
        /// Yields the non-control components, such as menu items, that were registered through
        /// SetLRSable, and context menus, which are controls outside the form's control tree.
        /// Other controls are left out here.
        /// </summary>
        internal IEnumerable<Component> GetAllComponents()
        {
            foreach (object o in _vals.Keys)
            {
                // Keeps components that are not controls, plus ContextMenuStrip, which is a
                // control yet sits outside the form's control tree.
                if (o is Component && (!(o is Control) || o is ContextMenuStrip))
                {
                    yield return o as Component;
                }
            }
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }

    /// <summary>
    /// Fills in the LangRes instance's form identity as soon as it is placed on a design surface.
    /// </summary>
    internal class LangResPersisterDesigner : ComponentDesigner
    {
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            LangRes lr = this.Component as LangRes;
            //set namespace derived from defining class
            IDesignerHost host = base.GetService(typeof(IDesignerHost)) as IDesignerHost;
            //Get the host control and set the Parent property

            Control root = host.RootComponent as Control;
            // The root component must be a Control, because it becomes Parent; otherwise
            // initialization throws.
            if (root == null)
            {
                throw new ApplicationException("A host must be a top-level control.");
            }

            string cn = host.RootComponentClassName;

            // Splits at the last dot, so "A.B.MainForm" gives ControlClass "MainForm" and
            // Namespace "A.B". A name with no dot leaves Namespace at its current value.
            if (cn.Contains("."))
            {
                lr.ControlClass = cn.Substring(cn.LastIndexOf('.') + 1);
                lr.Namespace = cn.Substring(0, cn.LastIndexOf('.'));
            }
            else
            {
                lr.ControlClass = cn;
            }

            lr.Parent = root;
        }
    }
}
