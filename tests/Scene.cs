/*
 * Builds a fresh model for each test inside the plug-in's Access and wraps the data aspect's
 * lookups: relations by name, generators given Handle and Flags, and typed data accessors by name.
 * Helpers create opcodes with an address and size, set memory-access data and make opcode
 * sequences. Add, Update and Parse call the plug-in's generators with the tests' arguments
 * unchanged. Remove goes through a relation accessor instead.
 */
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace Tests
{
    /// <summary>
    /// The host's part, as the example does it: an Access given the plug-in's assembly, a handle
    /// and flags, and module M, a top node of torneTec_EIF_Opcode, with op1 reading
    /// [0x2000, 0x2004), op2 writing [0x2010, 0x2012) and op3 accessing no memory; parent P in
    /// torneTec_EIF_SWModule_Occurrence with occurrence E, whose opcode sequence holds op1 and op2.
    /// </summary>
    internal class Scene
    {
        internal readonly Access Access = new Access(typeof(torneTec.EIF.Datahandler.OccurrenceParser.Generator.Generators).Assembly);
        internal readonly Container Handle;
        internal readonly Container Flags = new Container();
        internal readonly IRelationAccessor Opcodes;
        internal readonly IObjectBase M = new ObjectBase();
        internal readonly IObjectBase Op1, Op2, Op3;
        internal readonly IObjectBase P = new ObjectBase();
        internal readonly IObjectBase E = new ObjectBase();
        internal readonly IRelationAccessor Occurrences, Modification, Segments, Memory;

        internal Scene()
        {
            this.Opcodes = this.Rel("torneTec_EIF_Opcode");
            // Handle carries the Access and the Opcode relation under their names, so Opcodes must
            // be fetched before Handle is built.
            this.Handle = new Container().Add("Access", this.Access).Add("torneTec_EIF_Opcode", this.Opcodes);
            this.Opcodes.Add(this.M);
            this.Op1 = this.Opcode(this.M, 0x100, 4);
            this.Accesses(this.Op1, "Read", 0x2000, 4);
            this.Op2 = this.Opcode(this.M, 0x104, 2);
            this.Accesses(this.Op2, "Write", 0x2010, 2);
            this.Op3 = this.Opcode(this.M, 0x106, 2);
            this.Occurrences = this.Rel("torneTec_EIF_SWModule_Occurrence");
            this.Modification = this.Rel("torneTec_EIF_Datahandler_Opcode_Modification");
            this.Segments = this.Rel("torneTec_EIF_Segment");
            this.Memory = this.Rel("torneTec_EIF_Memory");
            this.Occurrences.Add(this.E, this.P);
            // Op1 and Op2 also become children of E's new sequence, which gives E opcodes that an
            // added occurrence can be compared with.
            this.Opcodes.Add(new List<IObjectBase> { this.Op1, this.Op2 }, this.Sequence(this.E));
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
            // Without a size, SizeMem still gets 8 but its Valid flag is false. For example,
            // Accesses(op3, "Read", 0x2010, null) leaves only the address valid.
            this.Set(opcode, "SizeMem" + kind, size ?? 8);
            this.Set(opcode, "SizeMem" + kind + "Valid", size.HasValue);
        }

        /// <summary>A new opcode sequence under parent in torneTec_EIF_Opcode.</summary>
        internal IObjectBase Sequence(IObjectBase parent)
        {
            var sequence = new ObjectBase();
            this.Opcodes.Add(sequence, parent);
            return sequence;
        }

        /// <summary>A new opcode sequence holding one new opcode.</summary>
        internal IObjectBase NewSequence(ulong address, ulong size)
        {
            var sequence = new ObjectBase();
            // The sequence is given no parent here; after an add, the tests find it under the
            // block.
            this.Opcode(sequence, address, size);
            return sequence;
        }

        /// <summary>
        /// Returns null when the occurrence has no block; SingleOrDefault throws if it has more
        /// than one.
        /// </summary>
        internal IObjectBase Block(IObjectBase occurrence) => this.Modification.Children(occurrence).SingleOrDefault();

        /// <summary>
        /// Asks GenerateMultiple for 1 item, while Parse below asks for 0.
        /// </summary>
        internal List<IObjectBase> Add(params object[] args) => this.Gen("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceAdder").GenerateMultiple(1, args).ToList();

        internal List<IObjectBase> Update(params object[] args) => this.Gen("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater").GenerateMultiple(1, args).ToList();

        /// <summary>
        /// Builds the remove accessor with Handle, true and Flags; the IResult it returns reports
        /// whether the removal succeeded.
        /// </summary>
        internal IResult Remove(List<IObjectBase> occurrences, IObjectBase parent) => this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_OccurrenceParser_Remove", this.Handle, true, this.Flags).Remove(occurrences, parent);

        internal List<IObjectBase> Parse(params object[] args) => this.Gen("torneTec_EIF_Datahandler_OccurrenceParser").GenerateMultiple(0, args).ToList();
    }
}
