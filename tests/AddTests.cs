/*
 * Checks the occurrence adder through Scene.Add, whose arguments are the occurrence, its new
 * opcode sequence, the parent, the occurrence it follows and the one it precedes, either of the
 * last two possibly null. A successful add returns a one-item list with the occurrence and places
 * it among the parent's occurrences. The occurrence then shares a block with its neighbours, and
 * the block gains the new sequence, a segment and memory. A failed add returns an empty list and
 * sets the static Tool.OccErrorType.
 */
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using Xunit;
using Tool = torneTec.EIF.Tools.Occurrence.OccurrenceParser;

namespace Tests
{
    public class AddTests
    {
        [Fact]
        public void AddingAnOccurrenceAfterAnotherBuildsTheirSharedBlock()
        {
            var scene = new Scene();
            var O1 = scene.Parse(new List<IObjectBase> { scene.M })[0];
            var N = scene.NewSequence(0x200, 8);

            // O1 goes right after E with no next neighbour, so it is expected to share E's block.
            Assert.Equal(new[] { O1 }, scene.Add(O1, N, scene.P, scene.E, null));

            var block = scene.Block(scene.E);
            Assert.NotNull(block);
            Assert.Same(block, scene.Block(O1));
            Assert.Equal(new[] { scene.Op1, scene.Op2 }, scene.Rel("torneTec_EIF_Opcode_Inner").Children(block));
            Assert.Contains(N, scene.Opcodes.Children(block));
            var segment = Assert.Single(scene.Segments.Children(block));
            // The segment runs from op1 at 0x100 to the end of op2 at 0x104 + 2 = 0x106, giving
            // Address 0x100 and Size 6.
            Assert.Equal((0x100UL, 6UL), (scene.Get<ulong>(segment, "Address"), scene.Get<ulong>(segment, "Size")));
            var memory = Assert.Single(scene.Memory.Children(block));
            // The memory size adds op1's 4, op2's 2 and the 8 of N's opcode: 14.
            Assert.Equal(4UL + 2 + 8, scene.Get<ulong>(memory, "Size"));
            Assert.Equal(new[] { scene.E, O1 }, scene.Occurrences.Children(scene.P));
        }

        [Fact]
        public void LaterOccurrencesTakeTheBlockOfTheirNeighbours()
        {
            var scene = new Scene();
            var O1 = new ObjectBase();
            var N1 = scene.NewSequence(0x200, 8);
            scene.Add(O1, N1, scene.P, scene.E, null);
            var block = scene.Block(O1);

            // E's block, found among the candidates between E and O1.
            var O2 = new ObjectBase();
            var N2 = scene.NewSequence(0x300, 8);
            Assert.Equal(new[] { O2 }, scene.Add(O2, N2, scene.P, scene.E, O1));
            Assert.Same(block, scene.Block(O2));
            Assert.Equal(new[] { scene.E, O2, O1 }, scene.Occurrences.Children(scene.P));
            // N2 comes before N1 in the block, in the same order as O2 before O1 among P's
            // occurrences.
            Assert.Equal(new[] { N2, N1 }, scene.Opcodes.Children(block).Where(o => o == N1 || o == N2));

            // No candidate before E: E's block is taken as next's, and O3's sequence goes first in it.
            var O3 = new ObjectBase();
            var N3 = scene.NewSequence(0x400, 8);
            Assert.Equal(new[] { O3 }, scene.Add(O3, N3, scene.P, null, scene.E));
            Assert.Same(block, scene.Block(O3));
            Assert.Same(N3, scene.Opcodes.Children(block).First());
            Assert.Equal(new[] { O3, scene.E, O2, O1 }, scene.Occurrences.Children(scene.P));
        }

        [Fact]
        public void AddingFailsWithoutOpcodesToCompareOrWithoutASequence()
        {
            var scene = new Scene();
            var parent = new ObjectBase();
            var bare = new ObjectBase();
            // bare has a parent but no opcode sequence, so there are no opcodes to compare when it
            // is given as the next neighbour.
            scene.Occurrences.Add(bare, parent);

            Assert.Empty(scene.Add(new ObjectBase(), scene.NewSequence(0x200, 8), parent, null, bare));
            // OccErrorType is read straight after each failing call.
            Assert.Equal(Tool.ErrorTypes.Else, Tool.OccErrorType);

            // Without a sequence the call fails with InvalidData, even though E has opcodes to
            // compare.
            Assert.Empty(scene.Add(new ObjectBase(), null, scene.P, scene.E, null));
            Assert.Equal(Tool.ErrorTypes.InvalidData, Tool.OccErrorType);
        }
    }
}
