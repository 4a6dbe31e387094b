using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Utils
{
    /// <summary>
    /// Helpers for locating the focused control in a Windows Forms control tree and for walking
    /// that tree.
    /// </summary>
    public static class ControlUtils
    {
      
        /// <summary>
        /// Descends through the child that ContainsFocus at each level and returns the deepest one.
        /// Returns the parent itself when no child holds focus, and null for a null parent or an
        /// unfocused tree.
        /// </summary>
        public static Control FocusedControl(Control parent)
        {
            if (parent == null)
                return null;
            foreach (Control c in parent.Controls)
            {
                if (c.ContainsFocus)
                    return FocusedControl(c);
            }
            // Reached when no child contains focus, so the focus sits on the parent itself.
            if (parent.ContainsFocus)
                return parent;
            return null;
        }

        /// <summary>
        /// we need recursion because the child control does not have the focus
        /// if child control has child controls as well
        /// otherwise default implementation returns the last
        /// control having focus on the same parent control
        /// </summary>
        /// <param name="baseCtrl"></param>
        /// <returns></returns>
        public static Control GetFocusedControlWithoutParent(Control baseCtrl)
        {
            // Unlike FocusedControl, this checks Focused rather than ContainsFocus, so the whole
            // subtree may be searched. It throws on a null baseCtrl.
            if (baseCtrl.Focused)
                return baseCtrl;

            foreach (var childControl in baseCtrl.Controls)
            {
                var control = (Control)childControl;
                if (control.Focused)
                {
                    return control;
                }

                // Only recurses into containers, and keeps scanning siblings when a subtree yields
                // null.
                if (control.Controls.Count > 0)
                {
                    var returnControl = GetFocusedControlWithoutParent(control);
                    if (returnControl != null)
                    {
                        return returnControl;
                    }
                }
            }
            return null;
        }

        #region ControlTree
        /// <summary>
        /// Returns direct children first, then all deeper descendants level by level. This is not a
        /// depth-first order. The result is lazy, so it reflects the tree at enumeration time.
        /// </summary>
        public static IEnumerable<Control> GetAllChildControls(this Control control)
        {
            return control.Controls.OfType<Control>().Concat(
                  control.Controls.OfType<Control>().SelectMany(c => GetAllChildControls(c)));
        } 
        #endregion



        /// <summary>
        /// http://stackoverflow.com/questions/3126829/designmode-in-windows-forms-not-working
        /// </summary>
        public static bool IsInDesigner() => System.Environment.StackTrace.IndexOf("VisualStudio.Design") > 1;
    }

}
