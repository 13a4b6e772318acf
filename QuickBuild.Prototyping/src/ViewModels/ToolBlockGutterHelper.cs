/*
 * Watches the controls inside a VisionPro tool block editor and reports, through the Invalidated
 * event, when the on-screen position of its input terminal rows may have moved. It also computes
 * that position on request. The tree view setter derives the input terminal manager node and the
 * inner WinForms tree view from the tree it is given. Each setter unhooks events from the old
 * object before hooking the new one. Expand, collapse, child-list changes, tab selection and
 * scrolling all funnel into Invalidate, after which a listener can call GetControlOffset to read
 * fresh offsets.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.Implementation.Internal;
using Cognex.VisionPro.ToolBlock;
using ReactiveUI;

namespace QuickBuild.Prototyping.ViewModels
{
    internal partial class ToolBlockGutterHelper : ReactiveObject, IDisposable
    {
        private ToolBlockEdit _toolBlockEdit;
        private Cognex.VisionPro.Implementation.Internal.TreeView _toolsTreeView;
        private System.Windows.Forms.TreeView _cogTreeViewBase;
        /// <summary>
        /// Top visible node seen at the last paint of the inner tree view; a different node on a
        /// later paint means the rows scrolled.
        /// </summary>
        private System.Windows.Forms.TreeNode _cogTreeViewBaseTopNode;
        private Cognex.VisionPro.ToolBlock.Implementation.Internal.ToolBlockInputTerminalManagerNode _inputsParentNode;
        private TabControl _toolBlockEditTabControl;

        /// <summary>
        /// Setting a new editor moves the SubjectChanged subscription from the old editor to the
        /// new one, so at most one editor reports to this helper.
        /// </summary>
        public ToolBlockEdit ToolBlockEditControl
        {
            set
            {
                if (_toolBlockEdit != null)
                {
                    _toolBlockEdit.SubjectChanged -= ToolBlockEditOnSubjectChanged;
                }

                _toolBlockEdit = value;
                if (_toolBlockEdit != null)
                {
                    _toolBlockEdit.SubjectChanged += ToolBlockEditOnSubjectChanged;
                }
                
                // Runs the subject handler at once so the helper catches up with the editor's
                // current subject instead of waiting for the next change; this also runs when the
                // value is null, as it is during Dispose.
                ToolBlockEditOnSubjectChanged(this, EventArgs.Empty);
            }
        }

        private Cognex.VisionPro.Implementation.Internal.TreeView ToolsTreeView
        {
            set
            {
                _toolsTreeView = value;
                // Picks the first input terminal manager node among the tree's root nodes and the
                // first WinForms tree view among its child controls; a null tree view makes both
                // null, which unhooks their events through the setters below.
                InputsParentNode = _toolsTreeView?.Nodes.OfType<Cognex.VisionPro.ToolBlock.Implementation.Internal.ToolBlockInputTerminalManagerNode>()
                    .FirstOrDefault();
                CogTreeViewBase = _toolsTreeView?.Controls.OfType<System.Windows.Forms.TreeView>().FirstOrDefault();
            }
        }

        private System.Windows.Forms.TreeView CogTreeViewBase
        {
            set
            {
                if (_cogTreeViewBase != null)
                {
                    // Clearing the stored top node leaves nothing from the old tree behind when
                    // the new value is null.
                    _cogTreeViewBaseTopNode = null;
                    _cogTreeViewBase.Paint -= CogTreeViewBaseOnPaint;
                }

                _cogTreeViewBase = value;
                if (_cogTreeViewBase != null)
                {
                    // Recording the current top node as the baseline means the first paint raises
                    // Invalidated only if the view has scrolled since it was hooked.
                    _cogTreeViewBaseTopNode = _cogTreeViewBase.TopNode;
                    _cogTreeViewBase.Paint += CogTreeViewBaseOnPaint;
                }
            }
        }

        private Cognex.VisionPro.ToolBlock.Implementation.Internal.ToolBlockInputTerminalManagerNode InputsParentNode
        {
            set
            {
                // The same five subscriptions are removed here as are added below, so swapping
                // nodes leaves no handler on the old node.
                if (_inputsParentNode != null)
                {
                    _inputsParentNode.AfterExpand -= CommonOnChanged;
                    _inputsParentNode.AfterCollapse -= CommonOnChanged;
                    _inputsParentNode.Nodes.InsertedItem -= CommonOnChanged;
                    _inputsParentNode.Nodes.RemovedItem -= CommonOnChanged;
                    _inputsParentNode.Nodes.Cleared -= CommonOnChanged;
                }

                _inputsParentNode = value;
                if (_inputsParentNode != null)
                {
                    _inputsParentNode.AfterExpand += CommonOnChanged;
                    _inputsParentNode.AfterCollapse += CommonOnChanged;
                    _inputsParentNode.Nodes.InsertedItem += CommonOnChanged;
                    _inputsParentNode.Nodes.RemovedItem += CommonOnChanged;
                    _inputsParentNode.Nodes.Cleared += CommonOnChanged;
                }
            }
        }

        private TabControl ToolBlockEditTabControl
        {
            set
            {
                if (_toolBlockEditTabControl != null)
                {
                    _toolBlockEditTabControl.Selected -= CommonOnChanged;
                }

                _toolBlockEditTabControl = value;
                if (_toolBlockEditTabControl != null)
                {
                    _toolBlockEditTabControl.Selected += CommonOnChanged;
                }
            }
        }

        /// <summary>
        /// Shared handler for node, collection and tab events; its object-typed parameters let this
        /// one method be attached to several event signatures.
        /// </summary>
        private void CommonOnChanged(object sender, object e)
        {
            Invalidate();
        }

        /// <summary>
        /// No scroll event is hooked; instead every paint compares the top visible node with the
        /// one seen last, and a different reference means the rows shifted, so listeners are told
        /// and the new top node becomes the baseline.
        /// </summary>
        private void CogTreeViewBaseOnPaint(object sender, PaintEventArgs e)
        {
            if (!Object.ReferenceEquals(_cogTreeViewBaseTopNode, _cogTreeViewBase.TopNode))
            {
                Invalidate();
                _cogTreeViewBaseTopNode = _cogTreeViewBase.TopNode;
            }
        }

        public event EventHandler Invalidated;

        /// <summary>
        /// Returns the vertical distance in pixels from the editor to the named input row, plus
        /// one, or -1 when there is nothing to place: the inputs node is missing or collapsed, the
        /// selected tab holds no ToolCollectionEdit, the editor is being disposed, or no row with
        /// that exact text lies within the tree's visible height.
        /// </summary>
        public int GetControlOffset(string inputName)
        {
            if (_inputsParentNode?.IsExpanded != true ||
                _toolBlockEditTabControl?.SelectedTab?.Controls.OfType<ToolCollectionEdit>().Any() != true)
            {
                return -1;
            }

            if (_toolBlockEdit.Disposing || _toolBlockEdit.IsDisposed)
            {
                return -1;
            }

            // Only the first visible row whose text matches is used; a matching row scrolled above
            // the top (negative Y) or past the tree's height is skipped.
            foreach (TerminalNode toolBlockInputTerminalNode in _inputsParentNode.Nodes)
            {
                if (!toolBlockInputTerminalNode.Text.Equals(inputName))
                {
                    continue;
                }

                if (!(toolBlockInputTerminalNode.Bounds.Y >= 0))
                {
                    continue;
                }

                if (!(toolBlockInputTerminalNode.Bounds.Y < _toolsTreeView.Bounds.Height))
                {
                    continue;
                }

                // Both points are converted to screen coordinates so the result does not depend on
                // how the controls are nested. Example: editor point at screen Y 200 and row at
                // screen Y 340 give 340 - 200 + 1 = 141.
                var toolBlockCoords = _toolBlockEdit.PointToScreen(new System.Drawing.Point(
                    _toolBlockEdit.Bounds.X,
                    _toolBlockEdit.Bounds.Y
                ));

                var terminalNodeCoords = _toolsTreeView.PointToScreen(new System.Drawing.Point(
                    toolBlockInputTerminalNode.Bounds.X,
                    toolBlockInputTerminalNode.Bounds.Y
                ));

                return terminalNodeCoords.Y - toolBlockCoords.Y + 1;
            }

            return -1;
        }

        private void Invalidate()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clearing the editor unhooks SubjectChanged and reruns the subject handler with no
        /// editor.
        /// </summary>
        public void Dispose()
        {
            ToolBlockEditControl = null;
        }
    }
}
