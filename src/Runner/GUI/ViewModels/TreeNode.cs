using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Runner.Core.TestOutputParsers;

namespace Runner.GUI.ViewModels
{
    ///<summary>
    ///Tree Node view model for the Tree View.
    ///</summary>
    public class TreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds one node's selection, expansion and test status for the bound tree view.
        /// </summary>
        private bool                           _isSelected;
        private bool                           _isExpanded;
        private CompositeTestStatus            _status;
        



        /********************************** Events **********************************/
        #region Events
        ///<summary>
        ///PropertyChanged Notifier
        ///</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        /****************************************************************************/




        /******************************** Properties ********************************/
        #region properties
        ///<summary>
        ///Node Name
        ///</summary>
        public string Name
        {
            get;
            set;
        }


        ///<summary>
        ///Node Level
        ///</summary>
        public string NodeLevel
        {
            // Backslash path from the root to this node, for example "Proj\\Var\\Ns". It is used
            // as the selected scope and as the key in the visual state file.
            get;
            set;
        }


        ///<summary>
        ///Node Type
        ///</summary>
        public TreeNodeType Type
        {
            get;
            set;
        }


        ///<summary>
        ///If this child node is selected.
        ///</summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChangedEvent("IsSelected");
            }
        }


        ///<summary>
        ///If this node is Expanded
        ///</summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set 
            {
                _isExpanded = value;
                OnPropertyChangedEvent("IsExpanded");
            }
        }


        ///<summary>
        ///Parent Node. If this is a super parent then it is null.
        ///</summary>
        public TreeNode ParentNode
        {
            get;
            set;
        }
        
        
        ///<summary>
        ///Sub Nodes.
        ///</summary>
        public ObservableCollection<TreeNode> SubNodes
        {
            get;
            set;
        }
        
        
        public CompositeTestStatus NodeStatus
        {
            get
            {
                return _status;
            }
            set
            {
                // Notifies only on a real change, so the repeated parent updates during a run
                // raise no extra UI work.
                if(_status != value)
                {
                    _status = value;
                    OnPropertyChangedEvent("NodeStatus");
                }
            }
        }
        #endregion



        #region Helpers
        /// <summary>
        /// Structural equality covers the name, type, level and all subnodes in order; status,
        /// selection, expansion and the parent are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            TreeNode otherNode = obj as TreeNode;
            if (otherNode == null)
                return false;

            // Do shallow compare here
            if (this.Name != otherNode.Name)
                return false;

            if (this.Type != otherNode.Type)
                return false;

            if (this.NodeLevel != otherNode.NodeLevel)
                return false;

            // subnodes compare.
            // If both are null, then retun true.
            // null != non-null
            if (this.SubNodes == null && otherNode.SubNodes == null)
                return true;
            else if (this.SubNodes == null || otherNode.SubNodes == null)
                return false;

            // Both non-null
            if( SubNodes.Count != otherNode.SubNodes.Count )
                return false;

            for (int i = 0; i < this.SubNodes.Count; ++i)
            {
                if( !this.SubNodes[i].Equals( otherNode.SubNodes[i] ) )
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Uses the reference hash, so two nodes that are equal under Equals can give different
        /// hash codes. Hash-based collections will not treat them as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion


        #region EventHandlers

        ///<summary>
        ///Property Change event handler
        /// This function calls the event handler to notify that the property changed.
        ///</summary>
        protected void OnPropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
