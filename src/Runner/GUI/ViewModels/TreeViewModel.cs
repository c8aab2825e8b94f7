/*
 * Builds and maintains the test tree shown in the tree view. When the core loads a project, its
 * structure is copied into TreeNode objects, each storing its backslash-joined path in NodeLevel,
 * and the expand and select state saved for that project is reapplied. The first selected node's
 * path is then pushed to the core as SelectedScope. During a run, the start event resets every
 * node to Unknown, and each completed test updates its namespace node, that node's test-case
 * children and every ancestor. SaveVisualState writes one line per node to a file that
 * LoadVisualState reads back. The converters choose icons by node type and status.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Runner.Core;
using Runner.Core.Suites;
using Runner.Core.ProjectManagement;
using Runner.Core.TestOutputParsers;
using System.IO;

namespace Runner.GUI.ViewModels
{
    ///<summary>
    ///The View Model for the Tree View that represents the Test Tree.
    ///</summary>
    public class TreeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set through CoreServicesDep, which subscribes the load, test-completed and suite-started
        /// handlers.
        /// </summary>
        private ICoreServices           _coreServices;
        /// <summary>
        /// File access for the visual state file; it must be set before a project loads, because
        /// LoadVisualState calls it.
        /// </summary>
        private SystemInterface.IO.IFile _file;



        /********************************** Events **********************************/
        #region PropertyChanged
        ///<summary>
        ///PropertyChanged Notifier.
        ///</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        /****************************************************************************/




        /******************************** Properties ********************************/
        #region Properties
        ///<summary>
        ///Tree structure that holds the list of Suits, namespaces and the testcases.
        ///Typically create the structure on OnProjecLoadedEventHandler.
        ///</summary>
        public ObservableCollection<TreeNode> TreeStructure
        {
            // After ConstructTree this holds a single root node, and the status reset, the save
            // and the scope lookup all read index 0.
            get;
            set;
        }
        #endregion
        /****************************** Service Declarations ************************/
        #region ServiceDeclarations
        ///<summary>
        ///Core Services dependency
        ///</summary>
        public ICoreServices CoreServicesDep
        {
            get
            {
                return _coreServices;
            }
            set
            {
                _coreServices = value;

                if (value != null)
                {
                    _coreServices.ProjectLoadedEvent            += OnProjectLoadedEventHandler;
                    _coreServices.TestExecutionCompletedEvent   += OnTestExecutionCompletedEventHandler;
                    _coreServices.SuiteExecutionStartedEvent    += OnSuiteExecutionStartedEventHandler;
                }
            }
        }


        public SystemInterface.IO.IFile FileDep
        {
            get
            {
                return _file;
            }
            set
            {
                _file = value;
            }
        }
        #endregion
        /****************************************************************************/




        /******************************* Constructors *******************************/
        #region Constructors
        ///<summary>
        ///Constructor.
        ///</summary>
        public TreeViewModel()
        {
            TreeStructure = new ObservableCollection<TreeNode>();
        }
        #endregion
        /****************************************************************************/




        /****************************** Event Handlers ******************************/
        #region Event Handlers
        ///<summary>
        ///EventHandler: TreeViewModel refreshes its contents here.
        ///</summary>
        protected void OnProjectLoadedEventHandler(object sender, EventArgs args)
        {
            // Order matters: the tree must exist before saved state can be applied to its nodes,
            // and the scope lookup reads the IsSelected values that LoadVisualState has just
            // restored.
            ConstructTree();
            LoadVisualState();
            LoadSelectedScopeToCoreServices();
        }


        ///<summary>
        ///EventHandler: Fired from Core when each test case is executed.
        ///The node status for each node is set till the top-most Parent node of the tree.
        ///</summary>
        protected void OnTestExecutionCompletedEventHandler(object sender, SuiteStatusEventArgs eventArgs)
        {
            // Get the node corresponding to the NameSpace
            TreeNode testnamespaceNode = FindNodeByNamespace(eventArgs.Test.NameSpace);
            // A test whose namespace path matches no node throws, so the tree must be built from
            // the same project as the running suite.
            if (testnamespaceNode == null)
                throw new InvalidOperationException( "Node not found : '" + eventArgs.Test.NameSpace + "' " );

            // Update all named test cases
            if (testnamespaceNode.SubNodes != null)
            {
                foreach (TreeNode testcaseNode in testnamespaceNode.SubNodes)
                {
                    // Each child is looked up by its name in the report; Inconclusive or any
                    // status not listed below leaves that child's previous status unchanged.
                    TestCaseStatus testcaseStatus = eventArgs.Report.GetCompositeTestCaseStatus(testcaseNode.Name);
                    if (testcaseStatus == TestCaseStatus.Failed)
                        testcaseNode.NodeStatus = CompositeTestStatus.Failed;
                    else if (testcaseStatus == TestCaseStatus.Passed)
                        testcaseNode.NodeStatus = CompositeTestStatus.Passed;
                    else if (testcaseStatus == TestCaseStatus.Ignored)
                        testcaseNode.NodeStatus = CompositeTestStatus.Ignored;
                    else if (testcaseStatus == TestCaseStatus.Timedout)
                        testcaseNode.NodeStatus = CompositeTestStatus.Timedout;
                }
            }

            CompositeTestStatus currentStatus = eventArgs.Report.CompositeStatus;
            testnamespaceNode.NodeStatus = currentStatus;
            TreeNode node = testnamespaceNode;
            // Traverse to top of the tree to set Parents node's status
            while (node.ParentNode != null)
            {
                // Ancestors only move upward in CompositeTestStatus's numeric order, so a parent
                // keeps the highest status any descendant has reported. A parent already holding a
                // greater value is left as is, and the walk still continues to the root.
                if (currentStatus > node.ParentNode.NodeStatus)
                    node.ParentNode.NodeStatus = currentStatus;

                node = node.ParentNode;
            }
        }


        ///<summary>
        ///EventHandler: Fired from Core when Suite execution is started.
        ///Resets the status of all the nodes in the TreeStructure.
        ///</summary>
        protected void OnSuiteExecutionStartedEventHandler(object sender, SuiteStatusEventArgs args)
        {
            // Needs a built tree with a root at index 0; every node is reset, including nodes
            // outside the suite about to run.
            SetStatusOfEachNode(TreeStructure[0], CompositeTestStatus.Unknown);
        }
        #endregion
        /****************************************************************************/




        /**************************** Interface Functions ***************************/
        #region Interface Functions
        ///<summary>
        ///Creates the tree structure.
        ///</summary>
        public void ConstructTree()
        {
            ProjectStructure structure = _coreServices.LoadedProjectStructure;
            // A null structure leaves the existing tree and its state untouched.
            if(structure != null)
            {
                // The old nodes are dropped, so their expand and select flags are lost unless
                // LoadVisualState reapplies them.
                TreeStructure.Clear();
                // The root starts from an empty level and has no parent.
                TreeStructure.Add( ConstructTreeRecursively(structure, string.Empty, null) );
            }
        }


        ///<summary>
        ///Saves the isExpand and IsSelected of each and every node (Recursively) to the saved visual state file.
        ///</summary>
        public void SaveVisualState()
        {
            // Without a loaded project file there is no name to save under, so nothing is written.
            if(string.IsNullOrEmpty(_coreServices.LoadedProjectFile) )
                return;

            // Only the project file's name is kept and placed under the working directory: a
            // project file Tests.proj gives Tests.proj.VisualState.xml there. LoadVisualState
            // builds the same name.
            string visualStateFileName = Path.Combine( _coreServices.WorkingDirectory, Path.GetFileName(_coreServices.LoadedProjectFile)) + ".VisualState.xml";
            var fileContents = new System.Collections.Generic.List<string>();
            // Three header lines, one line per node, then two closing lines; LoadVisualState's
            // loop bounds depend on exactly this layout.
            fileContents.Add("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            fileContents.Add("<VisualState>");
            fileContents.Add("  <Nodes>");
            _RenderNodeStateToString( TreeStructure[0], fileContents );
            fileContents.Add("  </Nodes>");
            fileContents.Add("</VisualState>");
            _file.WriteAllLines( visualStateFileName, fileContents.ToArray() );
        }
        #endregion
        /****************************************************************************/




        /**************************** Private Functions *****************************/
        #region Private Functions
        ///<summary>
        ///Constructs the tree structure recursively.
        ///</summary>
        private TreeNode ConstructTreeRecursively(ProjectStructure structure, string level, TreeNode parentNode)
        {
            TreeNode header = new TreeNode();
            // The path is the parent's level plus a backslash and this name, trimmed of
            // backslashes at both ends: root P gives \P, trimmed to P, and its child V gives P\V.
            // FindNodeByNamespace splits on the same separator, so NodeLevel also serves as the
            // lookup key.
            level = level + "\\" + structure.Name;
            level = level.Trim('\\');

            header.Name = structure.Name;
            // The cast keeps the numeric type value, so the structure's type numbers must line up
            // with TreeNodeType's members.
            header.Type = ( (TreeNodeType)structure.Type );
            header.NodeLevel = level;
            header.ParentNode = parentNode;
            // Every node gets a collection, empty for leaves, so SubNodes is never null in a tree
            // built here.
            header.SubNodes = new ObservableCollection<TreeNode>();

            if (structure.Children != null && structure.Children.Count > 0)
            {
                foreach (ProjectStructure item in structure.Children)
                    header.SubNodes.Add(ConstructTreeRecursively(item, level, header));
            }

            return header;
        }


        ///<summary>
        ///Sets the status of each node recursively from the parent node to all child nodes.
        ///</summary>
        private void SetStatusOfEachNode(TreeNode node, CompositeTestStatus status)
        {
            // Sets the node before its children, then recurses through every child.
            node.NodeStatus = status;
            if (node.SubNodes != null)
            {
                foreach (TreeNode childnode in node.SubNodes)
                {
                    SetStatusOfEachNode(childnode, status);
                }
            }
        }


        ///<summary>
        ///Finds the node in the tree structure by the namespace.
        ///</summary>
        private TreeNode FindNodeByNamespace(string nameSpace)
        {
            // Walks down one level per segment, starting from the roots: P\V\N matches root P,
            // then V among P's children, then N among V's. Returns null as soon as a segment has
            // no match, otherwise the last node matched.
            string[] segments = nameSpace.Split('\\');
            ObservableCollection<TreeNode> currentNodes = TreeStructure;
            TreeNode parentWithRequiredName = null;
            foreach (string item in segments)
            {
                parentWithRequiredName = FindNodeInSameLevel(currentNodes, item);
                if (parentWithRequiredName == null)
                    break;

                currentNodes = parentWithRequiredName.SubNodes;
            }

            return parentWithRequiredName;
        }


        ///<summary>
        ///Find the node in the same level by name.
        ///</summary>
        private TreeNode FindNodeInSameLevel(ObservableCollection<TreeNode> nodes, string name)
        {
            // Linear scan by exact name; when siblings share a name, the first one wins.
            foreach (TreeNode node in nodes)
                if (node.Name == name)
                    return node;

            return null;
        }


        private void LoadSelectedScopeToCoreServices()
        {
            // Guards against an empty tree, which ConstructTree leaves in place when the core has
            // no structure.
            if ( TreeStructure == null || TreeStructure.Count == 0)
                return;

            TreeNode selectedNode = FindSelectedNode( TreeStructure[0] ); // After ConstructTree();
            // With nothing selected, the core's SelectedScope is left as it was.
            if (selectedNode != null)
                _coreServices.SelectedScope = selectedNode.NodeLevel;
        }


        private TreeNode FindSelectedNode(TreeNode parent)
        {
            // Depth-first and pre-order: a selected node is returned before its children are
            // checked, and the first match in child order wins.
            if (parent.IsSelected == true)
                return parent;

            if(parent.SubNodes != null)
            {
                TreeNode result = null;
                foreach (TreeNode child in parent.SubNodes)
                {
                    result = FindSelectedNode(child);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }


        /// <summary>
        /// Only the root has no parent, because ConstructTreeRecursively passes null for it alone.
        /// </summary>
        private static bool IsSuperParent(TreeNode node)
        {
            return node.ParentNode == null;
        }


        /// <summary>
        /// Used when no saved state exists: it expands only the root and its direct children.
        /// </summary>
        private void ExpandToDefaultVisualState()
        {
            if( TreeStructure.Count > 0 )
            {
                TreeStructure[0].IsExpanded = true;
                if (TreeStructure[0].SubNodes != null)
                {
                    foreach (TreeNode node in TreeStructure[0].SubNodes)
                        node.IsExpanded = true;
                }
            }
        }


        private string GetUniqueName(string line)
        {
            // Each token ends with the opening quote, so the value read runs from there to the
            // next quote.
            const string token = "UniqueName=\"";
            return ReadRawStringValue( line, token );
        }
        
        
        private bool ReadBoolData(string line, string token)
        {
            string raw = ReadRawStringValue( line, token );
            bool result;
            // A missing or unparsable value leaves result false, so such nodes come back collapsed
            // and unselected.
            bool.TryParse(raw, out result);
            return result;
        }


        private bool GetIsSelectedValue(string line)
        {
            const string token = "IsSelected=\"";
            return ReadBoolData( line, token );
        }


        
        private bool GetIsExpandedValue(string line)
        {
            const string token = "IsExpanded=\"";
            return ReadBoolData( line, token );
        }


        private TreeNode FindNodeByUniqueName(string uniqueName)
        {
            return FindNodeByNamespace( uniqueName );
        }


        private void _RenderNodeStateToString( TreeNode node, System.Collections.Generic.List<string> fileContents )
        {
            // The flags are written with bool.ToString, as True or False, which bool.TryParse
            // reads back when the file is loaded.
            fileContents.Add("    <Node UniqueName=\"" + node.NodeLevel   + "\" " + 
                                      "IsSelected=\""   + node.IsSelected.ToString()  + "\" " +
                                      "IsExpanded=\""   + node.IsExpanded.ToString() + "\"/>"); 

            // Children follow their parent, giving the same pre-order as the status reset.
            if (node.SubNodes != null)
            {
                foreach (TreeNode n in node.SubNodes)
                    _RenderNodeStateToString( n, fileContents );
            }

        }


        private static string ReadRawStringValue(string line, string token)
        {
            string result = string.Empty;
            // If the token is missing, start is token.Length minus 1, and if it sits at index 0,
            // start equals token.Length; both fail the test below and give empty. On a node line,
            // the text between UniqueName=" and the next quote, such as P\V, is returned.
            int start = line.IndexOf(token) + token.Length;
            if (start > token.Length)
            {
                int end = line.IndexOf("\"", start);
                // Without a closing quote the result stays empty.
                if (end > -1)
                    result = line.Substring(start, end - start);
            }

            return result;
        }
        #endregion
        /****************************************************************************/




        /******************************* Visual State  ******************************/
        #region VisualStateFunctions
        ///<summary>
        ///Loads the default visual state IsExpand.
        ///</summary>
        private void LoadVisualState()
        {
            // Same file name that SaveVisualState builds.
            string visualStateFileName = Path.Combine( _coreServices.WorkingDirectory, Path.GetFileName(_coreServices.LoadedProjectFile)) + ".VisualState.xml";
            if( _file.Exists(visualStateFileName) )
            {
                string[] lines = _file.ReadAllLines(visualStateFileName);
                // Skips the three header lines and the two closing lines that SaveVisualState
                // writes, so only node lines are parsed; a file with fewer than six lines runs no
                // iterations.
                for (int i = 3; i < lines.Length - 2; ++i)
                {
                    string line = lines[i];
                    string uniqueName = GetUniqueName(line);
                    TreeNode node = FindNodeByUniqueName(uniqueName);
                    // Lines whose path no longer matches any node, such as a test removed from the
                    // project, are skipped.
                    if (node != null)
                    {
                        node.IsExpanded = GetIsExpandedValue( line );
                        // The root's IsSelected is never restored, so selecting the whole project
                        // does not survive a reload and leaves the core's scope unchanged.
                        if( !IsSuperParent( node ) )
                            node.IsSelected = GetIsSelectedValue( line );
                    }
                }
            }
            else
                ExpandToDefaultVisualState();
        }
        #endregion
        /****************************************************************************/




        /********************************** Helpers *********************************/
        #region Helpers
        ///<summary>
        ///Property Change event handler
        /// This function calls the event handler to notify that the property changed.
        ///</summary>
        protected void OnPropertyChangedEvent(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        /****************************************************************************/
    }




    /********************************* Converters ***********************************/
    #region Converters
    [ValueConversion(typeof(String), typeof(bool))]
    public class HeaderToImageConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance for XAML bindings.
        /// </summary>
        public static HeaderToImageConverter Instance = new HeaderToImageConverter();

        private const string _basePath = "pack://application:,,,/Views/";

        /// <summary>
        /// Each icon is created once, when the class is first used, from a pack URI in the
        /// application's Views/Images folder, and every node shares it.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapImage _projectIcon   = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/preferences.png"));
        private static System.Windows.Media.Imaging.BitmapImage _variantIcon   = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/pci.png"));
        private static System.Windows.Media.Imaging.BitmapImage _namespaceIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/folder.png"));
        private static System.Windows.Media.Imaging.BitmapImage _testIcon      = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/to_do_list_checked_1.png"));
        private static System.Windows.Media.Imaging.BitmapImage _testCaseIcon  = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/cog.png"));
        public object Convert(object value, Type targetType,
         object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a TreeNodeType; a type not listed gets no image.
            TreeNodeType nodeType = (TreeNodeType)value;
            switch(nodeType)
            {
                case TreeNodeType.Project:
                    return _projectIcon;
                case TreeNodeType.Variant:
                    return _variantIcon;
                case TreeNodeType.Namespace:
                    return _namespaceIcon;
                case TreeNodeType.Test:
                    return _testIcon;
                case TreeNodeType.TestCase:
                    return _testCaseIcon;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
         object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; writing back through this converter throws.
            throw new NotSupportedException("Cannot convert back");
        }
    }



    [ValueConversion(typeof(String), typeof(bool))]
    public class TestStatusToImageConvertor : IValueConverter
    {
        public static TestStatusToImageConvertor Instance = new TestStatusToImageConvertor();

        /// <summary>
        /// Static field initialisers run in textual order, so this path is set before the icon
        /// fields below use it.
        /// </summary>
        private static string _basePath = "pack://application:,,,/Views/";

        private static System.Windows.Media.Imaging.BitmapImage _unknownIcon      = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/unknown.png"));
        private static System.Windows.Media.Imaging.BitmapImage _passedIcon       = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/accept.png"));
        private static System.Windows.Media.Imaging.BitmapImage _failedIcon       = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/exclamation.png"));
        private static System.Windows.Media.Imaging.BitmapImage _timedOutIcon     = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/clock.png"));
        private static System.Windows.Media.Imaging.BitmapImage _inconclusiveIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/information.png"));
        private static System.Windows.Media.Imaging.BitmapImage _ignoredIcon      = new System.Windows.Media.Imaging.BitmapImage(new Uri(_basePath + "Images/error.png"));

        public object Convert(object value, Type targetType,
         object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a CompositeTestStatus; an unlisted value gets no image.
            CompositeTestStatus status = (CompositeTestStatus)value;
            switch (status)
            {
                case CompositeTestStatus.Unknown:
                    return _unknownIcon;
                case CompositeTestStatus.Passed:
                    return _passedIcon;
                case CompositeTestStatus.Failed:
                    return _failedIcon;
                case CompositeTestStatus.Timedout:
                    return _timedOutIcon;
                case CompositeTestStatus.Inconclusive:
                    return _inconclusiveIcon;
                case CompositeTestStatus.Ignored:
                    return _ignoredIcon;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; writing back through this converter throws.
            throw new NotSupportedException("Cannot convert back");
        }
    }
    #endregion
    /********************************************************************************/
}
