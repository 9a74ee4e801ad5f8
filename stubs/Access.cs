// Stand-in for the host's data kernel (TorneTec.Hbc.Data): the Access that registers the
// providers and relation classes of the assemblies it is given, stored relations and data
// accessors. Not the real kernel: it holds everything in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Management;

namespace TorneTec.Hbc.Data
{
    /// <summary>The kernel; it is also the initialization info handed to generator providers.</summary>
    public class Access : IInitializationInfo
    {
        internal readonly Dictionary<string, Func<IList, IRelationAccessor>> RelationClasses = new Dictionary<string, Func<IList, IRelationAccessor>>();
        internal readonly Dictionary<string, Func<IList, object>> Generators = new Dictionary<string, Func<IList, object>>();
        internal readonly Dictionary<string, StoredRelation> StoredRelations = new Dictionary<string, StoredRelation>();
        internal readonly Dictionary<(string, Type), object> DataAccessors = new Dictionary<(string, Type), object>();

        /// <summary>Registers the providers and relation classes of its own assembly and of the given ones.</summary>
        public Access(params Assembly[] assemblies)
        {
            this.DataAspect = new DataAspect(this);
            foreach (Type type in assemblies.Append(typeof(Access).Assembly).Distinct().SelectMany(a => a.GetTypes()))
            {
                RelationAccessorAttribute relation = type.GetCustomAttribute<RelationAccessorAttribute>();
                if (relation != null)
                {
                    ConstructorInfo constructor = type.GetConstructor(new[] { typeof(IList) });
                    this.RelationClasses[relation.Name] = args => (IRelationAccessor)constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, new object[] { args }, null);
                }
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    GeneratorProviderAttribute provider = method.GetCustomAttribute<GeneratorProviderAttribute>();
                    if (provider != null)
                    {
                        var create = method.CreateDelegate<Func<IInitializationInfo, IList, object>>();
                        this.Generators[provider.Name] = args => create(this, args);
                    }
                }
            }
        }

        public DataAspect DataAspect { get; }

        Access IInitializationInfo.BaseAccess => this;
        Access IInitializationInfo.Access => this;

        internal StoredRelation Stored(string name)
        {
            if (name == "torneTec_EIF_Opcode_Sequence")
                name = "torneTec_EIF_Opcode";
            if (!this.StoredRelations.TryGetValue(name, out StoredRelation relation))
                this.StoredRelations[name] = relation = new StoredRelation();
            return relation;
        }

        internal T Get<T>(IObjectBase obj, string name)
        {
            return this.DataAspect.GetDataAccessor<T>(name).GetValue(obj);
        }

        /// <summary>Address + Size: the end of obj's range.</summary>
        internal ulong End(IObjectBase obj)
        {
            return this.Get<ulong>(obj, "Address") + this.Get<ulong>(obj, "Size");
        }

        internal void Set<T>(IObjectBase obj, string name, T value)
        {
            this.DataAspect.GetDataAccessor<T>(name).SetValue(obj, value);
        }
    }

    public class DataAspect
    {
        private readonly Access access;

        internal DataAspect(Access access)
        {
            this.access = access;
        }

        /// <summary>A registered relation class built from args, else the stored relation of that name
        /// (or, for a name ending in Inverse, its inverse view).</summary>
        public IRelationAccessor GetRelationAccessor(string name, params object[] args)
        {
            if (this.access.RelationClasses.TryGetValue(name, out var create))
                return create(args);
            if (name.EndsWith("Inverse"))
                return new InverseRelation(this.access.Stored(name.Substring(0, name.Length - "Inverse".Length)));
            return this.access.Stored(name);
        }

        /// <summary>The generator its provider builds from args; null when none is registered under name.</summary>
        public IGenerator<T> GetGenerator<T>(string name, params object[] args)
        {
            return this.access.Generators.TryGetValue(name, out var create) ? (IGenerator<T>)create(args) : null;
        }

        public IDataAccessor<T> GetDataAccessor<T>(string name)
        {
            if (!this.access.DataAccessors.TryGetValue((name, typeof(T)), out object accessor))
                this.access.DataAccessors[(name, typeof(T))] = accessor = new DataAccessor<T>();
            return (IDataAccessor<T>)accessor;
        }
    }

    /// <summary>One value per object; default when unset.</summary>
    internal class DataAccessor<T> : IDataAccessor<T>
    {
        private readonly Dictionary<IObjectBase, T> values = new Dictionary<IObjectBase, T>();

        public T GetValue(IObjectBase obj)
        {
            return obj != null && this.values.TryGetValue(obj, out T value) ? value : default;
        }

        public void SetValue(IObjectBase obj, T value)
        {
            this.values[obj] = value;
        }
    }

    /// <summary>Ordered parent → children links and ordered top nodes; a link is held once.</summary>
    internal class StoredRelation : IRelationAccessor
    {
        private readonly List<IObjectBase> top = new List<IObjectBase>();
        private readonly Dictionary<IObjectBase, List<IObjectBase>> links = new Dictionary<IObjectBase, List<IObjectBase>>();

        public IEnumerable<IObjectBase> TopNodes => this.top.ToList();

        public IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            return parent != null && this.links.TryGetValue(parent, out var children) ? children.ToList() : new List<IObjectBase>();
        }

        internal IEnumerable<IObjectBase> Parents(IObjectBase child)
        {
            return this.links.Where(l => l.Value.Contains(child)).Select(l => l.Key).ToList();
        }

        public IResult Add(IObjectBase child)
        {
            return this.Add(new[] { child });
        }

        public IResult Add(IEnumerable<IObjectBase> children)
        {
            foreach (IObjectBase child in children.ToList())
                Insert(this.top, child, null);
            return Result.Success;
        }

        public IResult Add(IObjectBase child, IObjectBase parent)
        {
            return this.Add(child, parent, null);
        }

        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent)
        {
            foreach (IObjectBase child in children.ToList())
                this.Add(child, parent, null);
            return Result.Success;
        }

        /// <summary>Before `before` when it is one of parent's children, else at the end.</summary>
        public IResult Add(IObjectBase child, IObjectBase parent, IObjectBase before)
        {
            if (child == null || parent == null)
                return Result.Failed;
            if (!this.links.TryGetValue(parent, out var children))
                this.links[parent] = children = new List<IObjectBase>();
            Insert(children, child, before);
            return Result.Success;
        }

        private static void Insert(List<IObjectBase> list, IObjectBase child, IObjectBase before)
        {
            list.Remove(child);
            int index = before == null ? -1 : list.IndexOf(before);
            list.Insert(index < 0 ? list.Count : index, child);
        }

        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children)
        {
            List<IObjectBase> newChildren = children.ToList();
            this.links.Remove(parent);
            return this.Add(newChildren, parent);
        }

        public IResult Remove(IEnumerable<IObjectBase> children)
        {
            foreach (IObjectBase child in children.ToList())
                this.top.Remove(child);
            return Result.Success;
        }

        public IResult Remove(IEnumerable<IObjectBase> children, IObjectBase parent)
        {
            foreach (IObjectBase child in children.ToList())
                this.Remove(child, parent);
            return Result.Success;
        }

        public IResult Remove(IObjectBase child, IObjectBase parent)
        {
            if (parent != null && this.links.TryGetValue(parent, out var children))
                children.Remove(child);
            return Result.Success;
        }

        /// <summary>Drops every link of obj: as a top node, as a parent and as a child.</summary>
        internal void Unlink(IObjectBase obj)
        {
            this.top.Remove(obj);
            this.links.Remove(obj);
            foreach (List<IObjectBase> children in this.links.Values)
                children.Remove(obj);
        }
    }

    /// <summary>The inverse of a stored relation: Children(x) are x's parents there.</summary>
    internal class InverseRelation : RelationView
    {
        private readonly StoredRelation relation;

        internal InverseRelation(StoredRelation relation)
        {
            this.relation = relation;
        }

        public override IEnumerable<IObjectBase> Children(IObjectBase child)
        {
            return this.relation.Parents(child);
        }
    }
}
