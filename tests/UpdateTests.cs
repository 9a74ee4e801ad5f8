/*
 * Checks the updater through Scene.Update. An occurrence that was added gets new memory for its
 * block, and the old memory is dropped from the Memory relation. An occurrence that was never
 * added yields a null item and leaves memory unchanged.
 */
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using Xunit;

namespace Tests
{
    public class UpdateTests
    {
        [Fact]
        public void UpdatingAnAddedOccurrenceMovesItsBlockToNewMemory()
        {
            var scene = new Scene();
            var O1 = scene.Parse(new List<IObjectBase> { scene.M })[0];
            scene.Add(O1, scene.NewSequence(0x200, 8), scene.P, scene.E, null);
            var block = scene.Block(O1);
            var old = Assert.Single(scene.Memory.Children(block));

            Assert.Equal(new[] { O1 }, scene.Update(O1, new List<object> { "argument" }));

            var memory = Assert.Single(scene.Memory.Children(block));
            Assert.NotSame(old, memory);
            // The new memory starts at or after the end of the old range, so the two ranges do not
            // overlap.
            Assert.True(scene.Get<ulong>(memory, "Address") >= scene.Get<ulong>(old, "Address") + scene.Get<ulong>(old, "Size"));
            Assert.DoesNotContain(old, scene.Memory.TopNodes);
            Assert.Contains(memory, scene.Memory.TopNodes);
            Assert.Equal(new[] { memory }, scene.Memory.Children(scene.M));
        }

        [Fact]
        public void AnOccurrenceThatWasNeverAddedIsNotUpdated()
        {
            var scene = new Scene();
            var parsed = scene.Parse(new List<IObjectBase> { scene.M })[0];
            scene.Add(new ObjectBase(), scene.NewSequence(0x200, 8), scene.P, scene.E, null);
            var memory = scene.Memory.TopNodes;

            // An occurrence without a block gives a list holding one null rather than an empty
            // list, and the Memory top nodes stay as they were.
            Assert.Equal(new IObjectBase[] { null }, scene.Update(parsed, new List<object> { "argument" }));
            Assert.Equal(memory, scene.Memory.TopNodes);
        }
    }
}
