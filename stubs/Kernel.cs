// Stand-in for the host's data kernel (TorneTec.Hbc.Data), which can't be had here: the plain
// types that the plug-in, the example and the tests call, and nothing of the real kernel.
using System.Collections.Generic;
using System.Linq;

namespace TorneTec.Hbc.Data
{
    public interface IObjectBase { }

    /// <summary>The one plain class of every object of the model; its data lives in data accessors.</summary>
    public class ObjectBase : IObjectBase { }

    /// <summary>Values by name and by type.</summary>
    public class Container
    {
        private readonly List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();

        public Container Add(string name, object value)
        {
            this.values.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public T Get<T>()
        {
            return this.values.Select(v => v.Value).OfType<T>().FirstOrDefault();
        }

        public T Get<T>(string name)
        {
            return this.values.Where(v => v.Key == name).Select(v => v.Value).OfType<T>().FirstOrDefault();
        }

        public Container Clone()
        {
            Container clone = new Container();
            clone.values.AddRange(this.values);
            return clone;
        }
    }

    public interface IResult
    {
        bool Succeeded { get; }
    }

    public interface IRelationAccessor
    {
        IEnumerable<IObjectBase> TopNodes { get; }
        IEnumerable<IObjectBase> Children(IObjectBase parent);
        IResult Add(IObjectBase child);
        IResult Add(IEnumerable<IObjectBase> children);
        IResult Add(IObjectBase child, IObjectBase parent);
        IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent);
        IResult Add(IObjectBase child, IObjectBase parent, IObjectBase before);
        IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children);
        IResult Remove(IEnumerable<IObjectBase> children);
        IResult Remove(IEnumerable<IObjectBase> children, IObjectBase parent);
        IResult Remove(IObjectBase child, IObjectBase parent);
    }

    public interface IDataAccessor<T>
    {
        T GetValue(IObjectBase obj);
        void SetValue(IObjectBase obj, T value);
    }

    public interface IGenerator<T>
    {
        T Generate(params object[] args);
        IEnumerable<T> GenerateMultiple(int n, params object[] args);
    }
}

namespace TorneTec.Hbc.Data.Management
{
    /// <summary>What the kernel hands to a generator provider.</summary>
    public interface IInitializationInfo
    {
        Access BaseAccess { get; }
        Access Access { get; }
    }
}

namespace TorneTec.Hbc.Data.Helpers.Misc
{
    public class Result : IResult
    {
        public static readonly Result Success = new Result(true);
        public static readonly Result Failed = new Result(false);

        private Result(bool succeeded)
        {
            this.Succeeded = succeeded;
        }

        public bool Succeeded { get; }
    }
}
