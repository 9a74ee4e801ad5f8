// Stand-in for the host framework's generators (torneTec.EIF), which can't be had here: each
// builds plain model objects with the data that the plug-in reads, and nothing of the real ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;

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
    }
}
