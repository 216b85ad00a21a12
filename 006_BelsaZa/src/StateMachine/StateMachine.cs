/*
 * A generic state machine built from node descriptions keyed by field number, where each node
 * names the nodes to jump to on accept or deny. Callers add every node with AddNode, then call
 * Apply to turn jump names into node references and reset to the entry node. Accept, Deny and
 * ForceState then move Current, recording each step in a path with loops removed. Dump and Restore
 * turn that path into a list of id dictionaries and back, and Restore leaves Current on the last
 * restored node.
 */
using System.Collections.Generic;

namespace StateMachine {
    public abstract class StateMachine<NType> : IStateMachine where NType : StateMachine<NType>.Node {
        public class Fields {
            public const int Unknown = 0;
            public const int Identifier = 1;
            public const int JumpOnAccept = 2;
            public const int JumpOnDeny = 3;
        }
        
        public class Node {
            internal readonly string mJumpOnAccept;
            internal readonly string mJumpOnDeny;
            
            /// <summary>
            /// Jump names are read only when the identifier is non-empty, so an invalid node keeps
            /// both names null and is later dropped by AddNode.
            /// </summary>
            internal Node(IDictionary<int, string> descr) {
                Identifier = descr[Fields.Identifier];
                
                if (!IsValid) {
                    return;
                }
                
                mJumpOnAccept = descr[Fields.JumpOnAccept];
                mJumpOnDeny = descr[Fields.JumpOnDeny];
            }
            
            public string Identifier { get; private set; }
            public NType JumpOnAccept { get; private set; }
            public NType JumpOnDeny { get; private set; }
            public bool IsValid { get { return !string.IsNullOrEmpty(Identifier); } }
            
            /// <summary>
            /// Turns the stored jump names into node references. Both names must be identifiers
            /// present in the map.
            /// </summary>
            internal virtual void Apply(IDictionary<string, NType> nodes) {
                JumpOnAccept = nodes[mJumpOnAccept];
                JumpOnDeny = nodes[mJumpOnDeny];
            }
        }
        
        private readonly Dictionary<string, NType> mNodes = new Dictionary<string, NType>();
        private readonly List<NType> mPath = new List<NType>();
        private readonly Dictionary<NType, int> mPathEntries = new Dictionary<NType, int>();
        private NType mEntry;
        
        protected abstract NType CreateNode(IDictionary<int, string> descr);
        
        protected StateMachine() {
        }
        
        public NType Current { get; protected set; }
        
        public void AddNode(IDictionary<int, string> descr) {
            NType createdNode = CreateNode(descr);
            
            if (!createdNode.IsValid) {
                return;
            }
            
            // The first valid node added becomes the entry. A later node with the same identifier
            // replaces it, as it also replaces the node in mNodes.
            if (mEntry == null || mEntry.Identifier == createdNode.Identifier) {
                mEntry = createdNode;
            }
            
            mNodes[createdNode.Identifier] = createdNode;
        }
        
        /// <summary>
        /// Must run after all nodes are added, because jump targets are only resolved here. With no
        /// valid node added, mEntry is null and Record fails on the null dictionary key.
        /// </summary>
        public void Apply() {
            foreach (KeyValuePair<string, NType> item in mNodes) {
                item.Value.Apply(mNodes);
            }
            
            mPath.Clear();
            mPathEntries.Clear();
            
            Current = mEntry;
            Record(mEntry);
        }
        
        public virtual NType Accept() {
            NType target = Current.JumpOnAccept;
            Record(target);
            Current = target;
            return target;
        }
        
        public virtual NType ForceState(string id)
        {
            NType target = mNodes[id];
            Record(target);
            Current = target;
            return target;
        }

        public virtual NType Deny() {
            NType target = Current.JumpOnDeny;
            Record(target);
            Current = target;
            return target;
        }
        
        public IList<IDictionary<string, object>> Dump() {
            List<IDictionary<string, object>> path = new List<IDictionary<string, object>>(mPath.Count);
            
            for (int i = 0; i < mPath.Count; ++i) {
                path.Add(DumpNode(mPath[i]));
            }
            
            return path;
        }
        
        public void Restore(IList<IDictionary<string, object>> path) {
            mPath.Clear();
            mPathEntries.Clear();
            
            foreach (IDictionary<string, object> node in path) {
                NType restoredNode = RestoreNode(node);
                
                if (restoredNode == null) {
                    continue;
                }
                
                Record(restoredNode);
            }
            
            // If nothing was restored, mPath is empty and this index is -1, which throws.
            Current = mPath[mPath.Count - 1];
        }
        
        /// <summary>
        /// Keeps mPathEntries mapping each node in mPath to its index. Revisiting a node cuts the
        /// path back to it. For example, with path A,B,C, recording B finds index 1, removes B and
        /// C, then appends B again, giving A,B.
        /// </summary>
        protected void Record(NType node) {
            if (mPathEntries.ContainsKey(node)) {
                int entry = mPathEntries[node];
                
                for (int i = entry; i < mPath.Count; ++i) {
                    mPathEntries.Remove(mPath[i]);
                }
                
                mPath.RemoveRange(entry, mPath.Count - entry);
            }
            
            mPathEntries.Add(node, mPath.Count);
            mPath.Add(node);
        }
        
        protected virtual IDictionary<string, object> DumpNode(NType node) {
            Dictionary<string, object> descr = new Dictionary<string, object>();
            
            descr.Add("id", node.Identifier);
            
            return descr;
        }
        
        protected virtual NType RestoreNode(IDictionary<string, object> descr) {
            string id = (string)descr["id"];
            
            // Unknown ids return null, which Restore skips.
            return mNodes.ContainsKey(id) ? mNodes[id] : null;
        }
    }
}
