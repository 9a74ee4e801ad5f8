// Stand-in for the host's data kernel helpers (TorneTec.Hbc.Data.Helpers): generator and relation
// accessor bases and the attributes by which the Access finds a plug-in's parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorneTec.Hbc.Data.Helpers.Generator
{
    public abstract class GeneratorBase<T> : IGenerator<T>
    {
        public T Generate(params object[] args)
        {
            return this.GenerateMultiple(1, args).FirstOrDefault();
        }

        public IEnumerable<T> GenerateMultiple(int n, params object[] args)
        {
            return this.GenerateMultiple1(n, args);
        }

        public abstract IEnumerable<T> GenerateMultiple1(int n, IList args);
    }

    /// <summary>Names a generator that a class offers; the Access registers providers, not these.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class GeneratorAttribute : Attribute
    {
        public GeneratorAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Marks a static method (IInitializationInfo, IList args) that builds the generator of that name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class GeneratorProviderAttribute : Attribute
    {
        public GeneratorProviderAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}

namespace TorneTec.Hbc.Data.Helpers.RelationAccessor
{
    /// <summary>Marks a relation accessor class, built from (IList args), under that name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RelationAccessorAttribute : Attribute
    {
        public RelationAccessorAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Forwards every call to the accessor it wraps.</summary>
    public class DecoratorRelationAccessor : IRelationAccessor
    {
        protected IRelationAccessor Inner;

        public DecoratorRelationAccessor(IRelationAccessor inner = null)
        {
            this.Inner = inner;
        }

        public IEnumerable<IObjectBase> TopNodes => this.Inner.TopNodes;
        public IEnumerable<IObjectBase> Children(IObjectBase parent) => this.Inner.Children(parent);
        public IResult Add(IObjectBase child) => this.Inner.Add(child);
        public IResult Add(IEnumerable<IObjectBase> children) => this.Inner.Add(children);
        public IResult Add(IObjectBase child, IObjectBase parent) => this.Inner.Add(child, parent);
        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent) => this.Inner.Add(children, parent);
        public IResult Add(IObjectBase child, IObjectBase parent, IObjectBase before) => this.Inner.Add(child, parent, before);
        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => this.Inner.Set(parent, children);
        public IResult Remove(IEnumerable<IObjectBase> children) => this.Inner.Remove(children);
        public virtual IResult Remove(IEnumerable<IObjectBase> children, IObjectBase parent) => this.Inner.Remove(children, parent);
        public IResult Remove(IObjectBase child, IObjectBase parent) => this.Inner.Remove(child, parent);
    }

    /// <summary>A computed, read-only relation: no top nodes or children unless overridden.</summary>
    public abstract class RelationView : IRelationAccessor
    {
        public virtual IEnumerable<IObjectBase> TopNodes => new List<IObjectBase>();
        public virtual IEnumerable<IObjectBase> Children(IObjectBase parent) => new List<IObjectBase>();
        public IResult Add(IObjectBase child) => throw new NotSupportedException();
        public IResult Add(IEnumerable<IObjectBase> children) => throw new NotSupportedException();
        public IResult Add(IObjectBase child, IObjectBase parent) => throw new NotSupportedException();
        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent) => throw new NotSupportedException();
        public IResult Add(IObjectBase child, IObjectBase parent, IObjectBase before) => throw new NotSupportedException();
        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => throw new NotSupportedException();
        public IResult Remove(IEnumerable<IObjectBase> children) => throw new NotSupportedException();
        public IResult Remove(IEnumerable<IObjectBase> children, IObjectBase parent) => throw new NotSupportedException();
        public IResult Remove(IObjectBase child, IObjectBase parent) => throw new NotSupportedException();
    }
}
