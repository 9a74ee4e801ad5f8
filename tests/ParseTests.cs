/*
 * Checks the parser generator through Scene.Parse: which of a module's opcodes yield occurrences,
 * the data and relations that link each occurrence to its module and opcode, and how an address
 * list, or no arguments at all, limits what is parsed.
 */
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using Xunit;

namespace Tests
{
    public class ParseTests
    {
        [Fact]
        public void ParsingAModuleGivesOneOccurrencePerAccessingOpcode()
        {
            var scene = new Scene();

            var occurrences = scene.Parse(new List<IObjectBase> { scene.M });

            // op3 has no memory access in this scene, so only op1 at 0x100 and op2 at 0x104 yield
            // occurrences.
            Assert.Equal(2, occurrences.Count);
            Assert.Equal(new ulong[] { 0x100, 0x104 }, occurrences.ConvertAll(o => scene.Get<ulong>(o, "Address")));
            Assert.All(occurrences, o => Assert.Same(scene.M, scene.Get<IObjectBase>(o, "ParentSWModule")));
            Assert.Equal(occurrences, scene.Rel("torneTec_EIF_Datahandler_Occurrence").Children(scene.M));
            Assert.Equal(new[] { scene.Op1 }, scene.Rel("torneTec_EIF_Datahandler_SWModule_Occurrence").Children(occurrences[0]));
            Assert.Equal(new[] { scene.Op2 }, scene.Rel("torneTec_EIF_Datahandler_SWModule_Occurrence").Children(occurrences[1]));
        }

        [Fact]
        public void AddressesLimitTheParseAndNoArgumentsParseTheTopModules()
        {
            var scene = new Scene();
            // op3 reads 0x2010 alone: its size, though set, is not valid.
            scene.Accesses(scene.Op3, "Read", 0x2010, null);
            var modules = new List<IObjectBase> { scene.M };
            ulong Address(IObjectBase o) => scene.Get<ulong>(o, "Address");

            // 0x2003 lies in op1's read range [0x2000, 0x2004), while 0x2013 lies past op2's
            // [0x2010, 0x2012) and past op3's lone 0x2010.
            Assert.Equal(new ulong[] { 0x100 }, scene.Parse(modules, new List<ulong> { 0x2003, 0x2013 }).ConvertAll(Address));
            Assert.Equal(new ulong[] { 0x104, 0x106 }, scene.Parse(modules, new List<ulong> { 0x2010 }).ConvertAll(Address));
            // Range ends are exclusive: 0x2004 and 0x2012 fall just outside op1's and op2's
            // ranges.
            Assert.Empty(scene.Parse(modules, new List<ulong> { 0x2004, 0x2012 }));

            var module2 = new ObjectBase();
            scene.Opcodes.Add(module2);
            scene.Accesses(scene.Opcode(module2, 0x300, 4), "Write", 0x2100, 4);
            // With no arguments, both top modules of torneTec_EIF_Opcode are parsed, M and
            // module2. op3 counts now too, because it was given a read above.
            Assert.Equal(new ulong[] { 0x100, 0x104, 0x106, 0x300 }, scene.Parse().ConvertAll(Address));
        }
    }
}
