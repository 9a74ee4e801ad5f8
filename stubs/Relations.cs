// Stand-in for the host framework's relation classes (torneTec.EIF), which can't be had here:
// read-only views computed from the relations and objects they are built with, each a
// [RelationAccessor] class built from (handle, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;

namespace torneTec.EIF.Relations
{
    internal static class Graph
    {
        /// <summary>starts and all that is reachable from them in relation, each once, depth first.</summary>
        internal static List<IObjectBase> Walk(IRelationAccessor relation, IEnumerable<IObjectBase> starts, List<IObjectBase> seen = null)
        {
            seen = seen ?? new List<IObjectBase>();
            foreach (IObjectBase node in starts)
                if (!seen.Contains(node))
                {
                    seen.Add(node);
                    Walk(relation, relation.Children(node), seen);
                }
            return seen;
        }

        /// <summary>What is reachable from relation's top nodes and has no children there.</summary>
        internal static List<IObjectBase> Leaves(IRelationAccessor relation)
        {
            return Walk(relation, relation.TopNodes).Where(o => !relation.Children(o).Any()).ToList();
        }
    }

    /// <summary>(handle, objects): those are the top nodes; no children.</summary>
    [RelationAccessor("torneTec_EIF_TopNodesConstant")]
    public class TopNodesConstant : RelationView
    {
        private readonly List<IObjectBase> objects;

        public TopNodesConstant(IList args)
        {
            this.objects = ((IEnumerable<IObjectBase>)args[1]).ToList();
        }

        public override IEnumerable<IObjectBase> TopNodes => this.objects.ToList();
    }

    /// <summary>(handle, root, relation): top node root; children as in relation.</summary>
    [RelationAccessor("torneTec_EIF_TopNodes")]
    public class RootedRelation : RelationView
    {
        private readonly IObjectBase root;
        private readonly IRelationAccessor relation;

        public RootedRelation(IList args)
        {
            this.root = (IObjectBase)args[1];
            this.relation = (IRelationAccessor)args[2];
        }

        public override IEnumerable<IObjectBase> TopNodes => new List<IObjectBase> { this.root };

        public override IEnumerable<IObjectBase> Children(IObjectBase parent) => this.relation.Children(parent);
    }

    /// <summary>(handle, relations): children walk through each relation's children in turn.</summary>
    [RelationAccessor("torneTec_EIF_RelationChain")]
    public class RelationChain : RelationView
    {
        private readonly IRelationAccessor[] chain;

        public RelationChain(IList args)
        {
            this.chain = (IRelationAccessor[])args[1];
        }

        public override IEnumerable<IObjectBase> TopNodes => Follow(this.chain[0].TopNodes, this.chain.Skip(1));

        public override IEnumerable<IObjectBase> Children(IObjectBase parent) => Follow(new[] { parent }, this.chain);

        private static List<IObjectBase> Follow(IEnumerable<IObjectBase> start, IEnumerable<IRelationAccessor> relations)
        {
            return relations.Aggregate(start, (objects, relation) => objects.SelectMany(relation.Children)).ToList();
        }
    }

    /// <summary>(handle, relation, first, next, includeNext): relation's children of a parent from first
    /// (the start when null) up to next (the end when null), next itself only when includeNext.</summary>
    [RelationAccessor("torneTec_EIF_Area")]
    public class Area : RelationView
    {
        private readonly IRelationAccessor relation;
        private readonly IObjectBase first;
        private readonly IObjectBase next;
        private readonly bool includeNext;

        public Area(IList args)
        {
            this.relation = (IRelationAccessor)args[1];
            this.first = (IObjectBase)args[2];
            this.next = (IObjectBase)args[3];
            this.includeNext = (bool)args[4];
        }

        public override IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            var area = new List<IObjectBase>();
            bool started = this.first == null;
            foreach (IObjectBase child in this.relation.Children(parent))
            {
                started = started || child == this.first;
                if (child == this.next && this.next != null)
                {
                    if (started && this.includeNext)
                        area.Add(child);
                    break;
                }
                if (started)
                    area.Add(child);
            }
            return area;
        }
    }

    /// <summary>(handle, relation, constant): Children(x) is all that is reachable from x in relation
    /// and is among constant's top nodes.</summary>
    [RelationAccessor("torneTec_EIF_Datahandler_Opcode_Area_Function")]
    public class OpcodeAreaFunction : RelationView
    {
        private readonly IRelationAccessor relation;
        private readonly IRelationAccessor constant;

        public OpcodeAreaFunction(IList args)
        {
            this.relation = (IRelationAccessor)args[1];
            this.constant = (IRelationAccessor)args[2];
        }

        public override IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            var wanted = this.constant.TopNodes.ToList();
            return Graph.Walk(this.relation, this.relation.Children(parent)).Where(wanted.Contains).ToList();
        }
    }

    /// <summary>(handle, first, second, callback, spec): TopNodes has, for each top node of first and of
    /// second whose [Address, Address + Size) ranges overlap, what callback(start, end, both) builds,
    /// or the first's object where it builds nothing. spec is not read.</summary>
    [RelationAccessor("torneTec_EIF_Segmentable")]
    public class Segmentable : RelationView
    {
        private readonly Access access;
        private readonly IRelationAccessor first;
        private readonly IRelationAccessor second;
        private readonly Func<ulong, ulong, List<IObjectBase>, IObjectBase> callback;

        public Segmentable(IList args)
        {
            this.access = ((Container)args[0]).Get<Access>();
            this.first = (IRelationAccessor)args[1];
            this.second = (IRelationAccessor)args[2];
            this.callback = (Func<ulong, ulong, List<IObjectBase>, IObjectBase>)args[3];
        }

        public override IEnumerable<IObjectBase> TopNodes
        {
            get
            {
                var overlaps = new List<IObjectBase>();
                foreach (IObjectBase a in this.first.TopNodes)
                    foreach (IObjectBase b in this.second.TopNodes)
                    {
                        ulong start = Math.Max(this.access.Get<ulong>(a, "Address"), this.access.Get<ulong>(b, "Address"));
                        ulong end = Math.Min(this.access.End(a), this.access.End(b));
                        if (start < end)
                            overlaps.Add(this.callback(start, end, new List<IObjectBase> { a, b }) ?? a);
                    }
                return overlaps;
            }
        }
    }
}
