/*
 * Builds an explorer tree that mirrors nested ToolBlocks. Each node listens to its ToolBlock's
 * Changed event and keeps one SubToolBlockNode child for each ToolBlock directly inside its Tools.
 * Children are matched by a dotted id built from the ToolBlock's name, its ID and the names of
 * enclosing blocks. Assigning ToolBlock moves the handler to the new block and syncs the children.
 * Removing a child first removes the document named after that child's node path, then disposes
 * the child. Nodes can also export their block to a file and import a tool from a file as a
 * uniquely named child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;

using Cognex.Vision;
using Cognex.Vision.Framework;

using QuickBuild.Prototyping.Controller.ToolChain;
using QuickBuild.Services;
using QuickBuild.Workspace.Explorer;

namespace QuickBuild.Prototyping.ViewModels
{
  public class ToolBlockNodeBase : ExplorerNode, IRenameExplorerNode
  {
    protected readonly IApplicationUI              _appUI;
    private readonly   IToolChainController        _toolChainController;
    private readonly   IScheduler                  _scheduler;
    private            Cognex.Vision.Framework.ToolBlock _toolBlock;


    /// <summary>
    /// The scheduler is kept so that child nodes created in AddMissingNodes share it.
    /// </summary>
    public ToolBlockNodeBase(Cognex.Vision.Framework.ToolBlock toolBlock, IApplicationUI appUI, IToolChainController toolChainController, IScheduler scheduler = null) : base(appUI, null, null, scheduler)
    {
      _appUI             = appUI;
      _toolChainController = toolChainController;
      _scheduler           = scheduler;

      ToolBlock          = toolBlock;
    }

    #region ToolBlock related logic

    /// <summary>
    /// Prepends the names of enclosing ToolBlocks and passes through ToolTrackingCollections
    /// without adding anything for them. For example, block "Inner" with ID "3" inside block
    /// "Outer" gives "Outer.Inner.3". The walk stops at the first parent that is neither type. A
    /// null toolBlock gives ".".
    /// </summary>
    public static string GetToolBlockId(Cognex.Vision.Framework.ToolBlock toolBlock)
    {
      var toolBlockId = $"{toolBlock?.Name}.{toolBlock?.ID}";
      var parent  = toolBlock?.Parent;
      while (parent != null && (parent is Cognex.Vision.Framework.ToolBlock || parent is ToolTrackingCollection))
      {
        if (parent is ToolTrackingCollection trackingCollection)
        {
          parent = trackingCollection.Parent;
          continue;
        }

        var parentToolBlock = (Cognex.Vision.Framework.ToolBlock) parent;
        toolBlockId = $"{parentToolBlock.Name}.{toolBlockId}";
        parent      = parentToolBlock.Parent;
      }
      return toolBlockId;
    }

    public string ToolBlockId         => GetToolBlockId(_toolBlock);
    public override string RelatedDocumentId => ToolBlockId;

    public Cognex.Vision.Framework.ToolBlock ToolBlock
    {
      get => _toolBlock;
      set
      {
        // Reassigning the same block is a no-op. Assigning null only detaches the handler and
        // leaves the existing children in place.
        if (value == _toolBlock) return;

        // detach the event handler from the old ToolBlock
        if (_toolBlock != null)
        {
          _toolBlock.Changed -= ToolBlockChanged;
        }

        _toolBlock = value;

        // new ToolBlock assigned, attach the event handler and sync the child nodes
        if (_toolBlock != null)
        {
          _toolBlock.Changed +=  ToolBlockChanged;
          RemoveObsoleteNodes();
          AddMissingNodes();
        }
      }
    }

    #endregion

    #region ToolBlock IO

    public void Export(string filename)
    {
      Serializer.SaveObjectToFile(_toolBlock, filename);
    }

    public void ImportAsChild(string filename)
    {
      // The loaded object is copied as-is and the copy is added, not the deserialized instance.
      var loadedObject = (ITool) Serializer.LoadObjectFromFile(filename);
      var tool         = (ITool) loadedObject.CopyBase(ToolCopyModeConstants.CopyAsIs);

      // give it a unique name
      var newName    = tool.Name;
      var nameSuffix = 1;
      // The suffix is always added to the original name. For example, "Blob" with "Blob" and
      // "Blob(1)" already present tries "Blob(1)", then settles on "Blob(2)".
      while (_toolBlock.Tools.ContainsKey(newName))
      {
        newName = $"{tool.Name}({nameSuffix})";
        ++nameSuffix;
      }
      tool.Name = newName;

      _toolBlock.Tools.Add(tool);
    }

    #endregion

    #region Node related Logic

    /// <summary>
    /// Returns the ancestors nearest first, excluding this node; for a root node the list is empty.
    /// </summary>
    protected List<IExplorerNode> GetParentNodes()
    {
      var nodes      = new List<IExplorerNode>();
      IExplorerNode node = this;

      while (node != null)
      {
        node = node.Parent;
        if (node != null)
        {
          nodes.Add(node);
        }
      }

      return nodes;
    }

    protected override void OnRemovingChild(IExplorerNode node)
    {
      // Uses node names rather than ToolBlock names, starting from the ToolBlock ID. For example,
      // node "A" with ID "5" under node "Root" gives "Root.A.5". The walk stops at the first
      // ancestor that is not a ToolBlockNodeBase.
      static string GetFullNodeName(ToolBlockNodeBase n)
      {
        string toolId   = n.ToolBlock.ID;
        var    nodeName = toolId;
        var    localNode  = n;

        while (localNode != null)
        {
          nodeName = $"{localNode.Name}.{nodeName}";
          localNode = localNode.Parent as ToolBlockNodeBase;
        }

        return nodeName;
      }

      var documentName = GetFullNodeName(node as ToolBlockNodeBase);
      // The document is removed before the base class detaches the child.
      _appUI.Documents.RemoveDocument(documentName);
      base.OnRemovingChild(node);
    }

    protected override void OnRemovedChild(IExplorerNode node)
    {
      base.OnRemovedChild(node);
      ((ToolBlockNodeBase) node).Dispose();
    }

    protected void ToolBlockChanged(object sender, ChangedEventArgs e)
    {
      // Children are re-synced first, then the node name and description follow the block's
      // current name.
      AddMissingNodes();
      RemoveObsoleteNodes();
      Name        = _toolBlock.Name;
      Description = Name;
    }

    protected void AddMissingNodes()
    {
      foreach (Cognex.Vision.Framework.ToolBlock toolBlock in _toolBlock.Tools.OfType<Cognex.Vision.Framework.ToolBlock>())
      {
        // A child is added only if no existing child has the same dotted id.
        if (_sourceNodes.Items.ToList().All(n => ((ToolBlockNodeBase) n).ToolBlockId != GetToolBlockId(toolBlock)))
        {
          AddChild(new SubToolBlockNode(toolBlock, _appUI, _toolChainController, _scheduler));
        }
      }
    }

    protected void RemoveObsoleteNodes()
    {
      foreach (var node in _sourceNodes.Items)
      {
        // A child is removed when no direct ToolBlock in Tools has a matching id.
        if (_toolBlock.Tools.OfType<Cognex.Vision.Framework.ToolBlock>().All(t => GetToolBlockId(t) != ((ToolBlockNodeBase) node).ToolBlockId))
        {
          RemoveChild(node);
        }
      }
    }

    #endregion

    protected override void Dispose(bool isDisposing)
    {
      if (isDisposing)
      {
        // detach
        ToolBlock = null; 
        _disposables.Dispose();
      }

      base.Dispose(isDisposing);
    }

    #region IRenameExplorerNode

    string IRenameExplorerNode.Name { set => Name = value; }

    bool IRenameExplorerNode.IsEditing { get => IsEditing; set => IsEditing = value; }

    #endregion

  }
}
