// Stand-in for the host framework's generators (torneTec.EIF), which can't be had here: each
// builds plain model objects with the data that the plug-in reads, and nothing of the real ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Relations;

namespace torneTec.EIF.Dataobject
{
    /// <summary>A generator whose GenerateMultiple1 is the given function.</summary>
    internal class FuncGenerator : GeneratorBase<IObjectBase>
    {
        private readonly Func<int, IList, IEnumerable<IObjectBase>> generate;

        internal FuncGenerator(Func<int, IList, IEnumerable<IObjectBase>> generate)
        {
            this.generate = generate;
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            return this.generate(n, args).ToList();
        }
    }

    public static class HostGenerators
    {
        /// <summary>(handle, flags): Generate(module, opcode) → an occurrence at the opcode's Address in module.</summary>
        [GeneratorProvider("torneTec_EIF_Datahandler_SWModule_Occurrence")]
        public static IGenerator<IObjectBase> Occurrence(IInitializationInfo initInfo, IList args)
        {
            Access access = initInfo.Access;
            return new FuncGenerator((n, a) => Enumerable.Range(0, n).Select(_ =>
            {
                var occurrence = new ObjectBase();
                access.Set(occurrence, "Address", access.Get<ulong>((IObjectBase)a[1], "Address"));
                access.Set(occurrence, "ParentSWModule", (IObjectBase)a[0]);
                return occurrence;
            }));
        }

        /// <summary>(handle, flags): Generate(opcodes) → a block with each opcode as its child in
        /// torneTec_EIF_Opcode and torneTec_EIF_Opcode_Inner; none for no opcodes.</summary>
        [GeneratorProvider("torneTec_EIF_Datahandler_OpcodeParser_OpcodeModifier")]
        public static IGenerator<IObjectBase> OpcodeModifier(IInitializationInfo initInfo, IList args)
        {
            Access access = initInfo.Access;
            return new FuncGenerator((n, a) =>
            {
                var opcodes = ((IEnumerable<IObjectBase>)a[0]).ToList();
                var blocks = Enumerable.Range(0, opcodes.Any() ? n : 0).Select(_ => (IObjectBase)new ObjectBase()).ToList();
                foreach (IObjectBase block in blocks)
                {
                    access.Stored("torneTec_EIF_Opcode").Add(opcodes, block);
                    access.Stored("torneTec_EIF_Opcode_Inner").Add(opcodes, block);
                }
                return blocks;
            });
        }

        /// <summary>GenerateMultiple(n, relation, name, flag) → n segments named name, from the lowest
        /// Address to the highest Address + Size of the leaves reachable from relation's top nodes.</summary>
        [GeneratorProvider("torneTec_EIF_Segment")]
        public static IGenerator<IObjectBase> Segment(IInitializationInfo initInfo, IList args)
        {
            Access access = initInfo.Access;
            return new FuncGenerator((n, a) =>
            {
                var leaves = Graph.Leaves((IRelationAccessor)a[0]);
                ulong start = leaves.Select(l => access.Get<ulong>(l, "Address")).DefaultIfEmpty().Min();
                ulong end = leaves.Select(access.End).DefaultIfEmpty().Max();
                return Enumerable.Range(0, n).Select(_ =>
                {
                    IObjectBase segment = Range(access, start, end - start);
                    access.Set(segment, "Name", (string)a[1]);
                    return segment;
                });
            });
        }

        /// <summary>Where memory starts when torneTec_EIF_Memory has none at its top.</summary>
        private const ulong MemoryBase = 0x10000;

        /// <summary>GenerateMultiple(n, relation, flag) → n memory entries, each as large as the leaves
        /// reachable from relation's top nodes together, after the memory at the top of torneTec_EIF_Memory.</summary>
        [GeneratorProvider("torneTec_EIF_Memory")]
        public static IGenerator<IObjectBase> Memory(IInitializationInfo initInfo, IList args)
        {
            Access access = initInfo.Access;
            return new FuncGenerator((n, a) =>
            {
                ulong size = Graph.Leaves((IRelationAccessor)a[0]).Aggregate(0UL, (sum, l) => sum + access.Get<ulong>(l, "Size"));
                ulong start = access.Stored("torneTec_EIF_Memory").TopNodes.Select(access.End).DefaultIfEmpty(MemoryBase).Max();
                return Enumerable.Range(0, n).Select(i => Range(access, start + (ulong)i * size, size));
            });
        }

        /// <summary>(handle, module, flags): Generate(border, [address, argument]) → an opcode sequence at address.</summary>
        [GeneratorProvider("torneTec_EIF_Datahandler_ACM_Opcode_Sequence")]
        public static IGenerator<IObjectBase> OpcodeSequence(IInitializationInfo initInfo, IList args)
        {
            Access access = initInfo.Access;
            return new FuncGenerator((n, a) => Enumerable.Range(0, n).Select(_ =>
            {
                var sequence = new ObjectBase();
                access.Set(sequence, "Address", (ulong)((IList)a[1])[0]);
                return sequence;
            }));
        }

        private static IObjectBase Range(Access access, ulong address, ulong size)
        {
            var range = new ObjectBase();
            access.Set(range, "Address", address);
            access.Set(range, "Size", size);
            return range;
        }
    }
}
