using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuickBuild.Prototyping.ViewModels
{
    internal partial class ToolBlockGutterHelper
    {
        /// <summary>
        /// Finds the tab control and the tools tree of the editor, whose rows the gutter follows.
        /// </summary>
        private void ToolBlockEditOnSubjectChanged(object sender, EventArgs e)
        {
            var controls = _toolBlockEdit == null ? new Control[0] : Descendants(_toolBlockEdit).ToArray();
            ToolBlockEditTabControl = controls.OfType<TabControl>().FirstOrDefault();
            ToolsTreeView = controls.OfType<Cognex.VisionPro.Implementation.Internal.TreeView>().FirstOrDefault();
            Invalidate();
        }

        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }
}
