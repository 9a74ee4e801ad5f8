using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace Tests
{
    /// <summary>
    /// The host's part, as the example does it: an Access given the plug-in's assembly, a handle
    /// and flags, and module M, a top node of torneTec_EIF_Opcode, with op1 reading
    /// [0x2000, 0x2004), op2 writing [0x2010, 0x2012) and op3 accessing no memory.
    /// </summary>
    internal class Scene
    {
        internal readonly Access Access = new Access(typeof(torneTec.EIF.Datahandler.OccurrenceParser.Generator.Generators).Assembly);
        internal readonly Container Handle;
        internal readonly Container Flags = new Container();
        internal readonly IRelationAccessor Opcodes;
        internal readonly IObjectBase M = new ObjectBase();
        internal readonly IObjectBase Op1, Op2, Op3;

        internal Scene()
        {
            this.Opcodes = this.Rel("torneTec_EIF_Opcode");
            this.Handle = new Container().Add("Access", this.Access).Add("torneTec_EIF_Opcode", this.Opcodes);
            this.Opcodes.Add(this.M);
            this.Op1 = this.Opcode(this.M, 0x100, 4);
            this.Accesses(this.Op1, "Read", 0x2000, 4);
            this.Op2 = this.Opcode(this.M, 0x104, 2);
            this.Accesses(this.Op2, "Write", 0x2010, 2);
            this.Op3 = this.Opcode(this.M, 0x106, 2);
        }

        internal IRelationAccessor Rel(string name) => this.Access.DataAspect.GetRelationAccessor(name);

        internal IGenerator<IObjectBase> Gen(string name) => this.Access.DataAspect.GetGenerator<IObjectBase>(name, this.Handle, this.Flags);

        internal T Get<T>(IObjectBase obj, string name) => this.Access.DataAspect.GetDataAccessor<T>(name).GetValue(obj);

        internal void Set<T>(IObjectBase obj, string name, T value) => this.Access.DataAspect.GetDataAccessor<T>(name).SetValue(obj, value);

        internal IObjectBase Opcode(IObjectBase parent, ulong address, ulong size)
        {
            var opcode = new ObjectBase();
            this.Set(opcode, "Address", address);
            this.Set(opcode, "Size", size);
            this.Opcodes.Add(opcode, parent);
            return opcode;
        }

        /// <summary>Sets AddressMem{kind} and, when size is given, SizeMem{kind} with their Valid flags.</summary>
        internal void Accesses(IObjectBase opcode, string kind, ulong address, ulong? size)
        {
            this.Set(opcode, "AddressMem" + kind, address);
            this.Set(opcode, "AddressMem" + kind + "Valid", true);
            this.Set(opcode, "SizeMem" + kind, size ?? 8);
            this.Set(opcode, "SizeMem" + kind + "Valid", size.HasValue);
        }

        internal List<IObjectBase> Parse(params object[] args) => this.Gen("torneTec_EIF_Datahandler_OccurrenceParser").GenerateMultiple(0, args).ToList();
    }
}
