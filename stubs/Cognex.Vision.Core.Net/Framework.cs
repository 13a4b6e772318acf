// Stand-in for an outside vision library that no registry serves: tool blocks, their tools and pins.
using System;
using System.Linq;
using System.Windows.Forms;
using Cognex.Rbbt.Core;
using Cognex.Vision.Implementation;

namespace Cognex.Vision.Implementation
{
    /// <summary>
    /// The value type of a pin; its Name spells the type's full name with "::", such as
    /// "Cognex::Vision::IImage".
    /// </summary>
    public class PinType
    {
        public PinType(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
        public string Name => Type.FullName?.Replace(".", "::");
    }

    /// <summary>
    /// An input or output of a tool; Changed tells of a new name.
    /// </summary>
    public class ToolPin
    {
        private string _name;

        public ToolPin(string name, Type type)
        {
            _name = name;
            PinType = new PinType(type);
        }

        public event EventHandler<ChangedEventArgs> Changed;

        public PinType PinType { get; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                Changed?.Invoke(this, new ChangedEventArgs());
            }
        }

        public object Value { get; set; }
    }
}

namespace Cognex.Vision
{
    public class CancelChangingStringEventArgs : EventArgs
    {
        public CancelChangingStringEventArgs(string newValue)
        {
            NewValue = newValue;
        }

        public string NewValue { get; }
        public bool Cancel { get; set; }
    }

    public interface ITool
    {
        event EventHandler<ChangedEventArgs> Changed;
        event EventHandler<CancelChangingStringEventArgs> NameChanging;

        string Name { get; set; }
        string ID { get; }

        /// <summary>
        /// The collection that holds the tool, or null for a tool that stands alone.
        /// </summary>
        object Parent { get; }

        EventList<ToolPin> Inputs { get; }
        EventList<ToolPin> Outputs { get; }

        void Run();
        object CopyBase(Framework.ToolCopyModeConstants mode);
    }
}

namespace Cognex.Vision.Framework
{
    public enum ToolCopyModeConstants
    {
        CopyAsIs
    }

    /// <summary>
    /// A tool made of child tools, run in order. Changes to the block, its pins and any tool
    /// inside it raise Changed.
    /// </summary>
    public class ToolBlock : ITool
    {
        private string _name;

        public ToolBlock(string name = "ToolBlock", string id = null)
        {
            _name = name;
            ID = id ?? Guid.NewGuid().ToString("N");
            Tools = new ToolTrackingCollection(this);
            Tools.InsertedItem += (sender, e) =>
            {
                e.Value.Changed += OnChildChanged;
                OnChanged();
            };
            Tools.RemovedItem += (sender, e) =>
            {
                e.Value.Changed -= OnChildChanged;
                OnChanged();
            };
            foreach (var pins in new[] { Inputs, Outputs })
            {
                pins.InsertedItem += (sender, e) =>
                {
                    e.Value.Changed += OnChildChanged;
                    OnChanged();
                };
                pins.RemovedItem += (sender, e) =>
                {
                    e.Value.Changed -= OnChildChanged;
                    OnChanged();
                };
            }
        }

        public event EventHandler<ChangedEventArgs> Changed;
        public event EventHandler<CancelChangingStringEventArgs> NameChanging;

        public string ID { get; }
        public object Parent { get; internal set; }
        public ToolTrackingCollection Tools { get; }
        public EventList<ToolPin> Inputs { get; } = new EventList<ToolPin>();
        public EventList<ToolPin> Outputs { get; } = new EventList<ToolPin>();
        public string Script { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                var changing = new CancelChangingStringEventArgs(value);
                NameChanging?.Invoke(this, changing);
                if (changing.Cancel || value == _name)
                {
                    return;
                }

                _name = value;
                OnChanged();
            }
        }

        public void Run()
        {
            foreach (var tool in Tools.ToArray())
            {
                tool.Run();
            }
        }

        public object CopyBase(ToolCopyModeConstants mode) => Serializer.Copy(this);

        public bool HasScript() => Script != null;

        public void CreateNewScript() => Script = string.Empty;

        /// <summary>
        /// Edits the script text in a modal window.
        /// </summary>
        public void EditExistingScript()
        {
            using var editor = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, Text = Script };
            using var form = new Form { Text = Name, Width = 600, Height = 400 };
            form.Controls.Add(editor);
            form.ShowDialog();
            Script = editor.Text;
        }

        public override string ToString() => Name;

        private void OnChildChanged(object sender, ChangedEventArgs e) => OnChanged();

        private void OnChanged() => Changed?.Invoke(this, new ChangedEventArgs());
    }

    /// <summary>
    /// The tools of a tool block, known by name; a tool added here gets the collection as Parent.
    /// </summary>
    public class ToolTrackingCollection : EventList<ITool>
    {
        public ToolTrackingCollection(ToolBlock parent)
        {
            Parent = parent;
        }

        public ToolBlock Parent { get; }

        public bool ContainsKey(string name) => this.Any(t => t.Name == name);

        public override void Insert(int index, ITool item)
        {
            if (ContainsKey(item.Name))
            {
                throw new ArgumentException($"A tool named {item.Name} is already in {Parent.Name}.");
            }

            if (item is ToolBlock block)
            {
                block.Parent = this;
            }

            base.Insert(index, item);
        }

        public override void RemoveAt(int index)
        {
            if (this[index] is ToolBlock block)
            {
                block.Parent = null;
            }

            base.RemoveAt(index);
        }
    }
}
