// Stand-in for outside vision editor controls that no registry serves: a plain tool block editor, a tree of its inputs, tools and outputs.
using System;
using System.Drawing;
using System.Linq;
using Cognex.Rbbt.Core;
using Cognex.Vision;
using Cognex.Vision.Framework;
using Cognex.Vision.Implementation;
using Cognex.VisionPro.Implementation.Internal;
using Cognex.VisionPro.ToolBlock.Implementation.Internal;
using WinForms = System.Windows.Forms;

namespace Cognex.VisionPro.ToolBlock
{
    /// <summary>
    /// Shows its Subject as a tree: the inputs, the tools and the outputs. Double-clicking a tool
    /// raises OpenTool.
    /// </summary>
    public class ToolBlockEdit : WinForms.UserControl
    {
        private readonly VisionPro.Implementation.Internal.TreeView _tree = new VisionPro.Implementation.Internal.TreeView();
        private Vision.Framework.ToolBlock _subject;

        public ToolBlockEdit()
        {
            var tabs = new WinForms.TabControl { Dock = WinForms.DockStyle.Fill };
            var page = new WinForms.TabPage("Tools");
            var toolsEdit = new ToolCollectionEdit { Dock = WinForms.DockStyle.Fill };
            toolsEdit.Controls.Add(_tree);
            page.Controls.Add(toolsEdit);
            tabs.TabPages.Add(page);
            Controls.Add(tabs);
            _tree.ToolDoubleClick += (sender, tool) => OpenTool?.Invoke(this, new OpenToolEventArgs(tool));
        }

        public event EventHandler SubjectChanged;
        public event EventHandler<OpenToolEventArgs> OpenTool;

        public Vision.Framework.ToolBlock Subject
        {
            get => _subject;
            set
            {
                if (_subject != null)
                {
                    _subject.Changed -= OnSubjectOnChanged;
                }

                _subject = value;
                if (_subject != null)
                {
                    _subject.Changed += OnSubjectOnChanged;
                }

                _tree.Show(_subject);
                SubjectChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnSubjectOnChanged(object sender, Vision.ChangedEventArgs e) => BeginInvokeIfCreated(() => _tree.Show(_subject));

        private void BeginInvokeIfCreated(Action action)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}

namespace Cognex.VisionPro.Implementation.Internal
{
    public class OpenToolEventArgs : EventArgs
    {
        public OpenToolEventArgs(ITool tool)
        {
            Tool = tool;
        }

        public ITool Tool { get; }
        public bool Handled { get; set; }
    }

    public class ToolCollectionEdit : WinForms.UserControl
    {
    }

    /// <summary>
    /// A node of the editor's tree, over a WinForms tree node.
    /// </summary>
    public class TreeNodeBase
    {
        internal TreeNodeBase(WinForms.TreeNode node)
        {
            Node = node;
        }

        internal WinForms.TreeNode Node { get; }
        public string Text => Node.Text;
        public Rectangle Bounds => Node.Bounds;
        public bool IsExpanded => Node.IsExpanded;
    }

    public class TerminalNode : TreeNodeBase
    {
        internal TerminalNode(ToolPin pin) : base(new WinForms.TreeNode(pin.Name))
        {
        }
    }

    /// <summary>
    /// The editor's tree: Nodes holds the inputs node; a WinForms tree view inside shows it.
    /// </summary>
    public class TreeView : WinForms.Control
    {
        private readonly WinForms.TreeView _view = new WinForms.TreeView { Dock = WinForms.DockStyle.Fill };
        private readonly ToolBlockInputTerminalManagerNode _inputs = new ToolBlockInputTerminalManagerNode();

        public TreeView()
        {
            Dock = WinForms.DockStyle.Fill;
            Controls.Add(_view);
            Nodes.Add(_inputs);
            _view.AfterExpand += (sender, e) => _inputs.OnExpandedChanged(e.Node, true);
            _view.AfterCollapse += (sender, e) => _inputs.OnExpandedChanged(e.Node, false);
            _view.NodeMouseDoubleClick += (sender, e) =>
            {
                if (e.Node.Tag is ITool tool)
                {
                    ToolDoubleClick?.Invoke(this, tool);
                }
            };
        }

        internal event EventHandler<ITool> ToolDoubleClick;

        public EventList<TreeNodeBase> Nodes { get; } = new EventList<TreeNodeBase>();

        internal void Show(Vision.Framework.ToolBlock toolBlock)
        {
            _view.BeginUpdate();
            _view.Nodes.Clear();
            _inputs.Nodes.Clear();
            if (toolBlock != null)
            {
                _view.Nodes.Add(_inputs.Node);
                foreach (var pin in toolBlock.Inputs)
                {
                    var terminal = new TerminalNode(pin);
                    _inputs.Node.Nodes.Add(terminal.Node);
                    _inputs.Nodes.Add(terminal);
                }

                foreach (var tool in toolBlock.Tools)
                {
                    _view.Nodes.Add(new WinForms.TreeNode(tool.Name) { Tag = tool });
                }

                var outputs = _view.Nodes.Add("Outputs");
                outputs.Nodes.AddRange(toolBlock.Outputs.Select(p => new WinForms.TreeNode(p.Name)).ToArray());
                _inputs.Node.Expand();
            }

            _view.EndUpdate();
        }
    }
}

namespace Cognex.VisionPro.ToolBlock.Implementation.Internal
{
    /// <summary>
    /// The node that holds a terminal node for each input of the tool block.
    /// </summary>
    public class ToolBlockInputTerminalManagerNode : TreeNodeBase
    {
        internal ToolBlockInputTerminalManagerNode() : base(new WinForms.TreeNode("Inputs"))
        {
        }

        public event EventHandler AfterExpand;
        public event EventHandler AfterCollapse;

        public EventList<TerminalNode> Nodes { get; } = new EventList<TerminalNode>();

        internal void OnExpandedChanged(WinForms.TreeNode node, bool expanded)
        {
            if (node == Node)
            {
                (expanded ? AfterExpand : AfterCollapse)?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
