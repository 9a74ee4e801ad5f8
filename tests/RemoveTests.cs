/*
 * Checks removal through the torneTec_EIF_Datahandler_OccurrenceParser_Remove relation accessor. A
 * removed occurrence leaves P and is marked IsDeleted together with its block, segment and memory.
 * A moveable occurrence that shared the removed one's block is moved into the service-call
 * relation. An occurrence without a block in the same call does not stop the ones after it.
 */
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using Xunit;

namespace Tests
{
    public class RemoveTests
    {
        [Fact]
        public void RemovingAnOccurrenceDeletesItWithItsBlock()
        {
            var scene = new Scene();
            var O1 = new ObjectBase();
            scene.Add(O1, scene.NewSequence(0x200, 8), scene.P, scene.E, null);
            var block = scene.Block(O1);
            var segment = Assert.Single(scene.Segments.Children(block));
            var memory = Assert.Single(scene.Memory.Children(block));

            // The removed objects can still be read afterwards; IsDeleted marks them.
            Assert.True(scene.Remove(new List<IObjectBase> { O1 }, scene.P).Succeeded);

            Assert.Equal(new[] { scene.E }, scene.Occurrences.Children(scene.P));
            Assert.All(new[] { O1, block, segment, memory }, o => Assert.True(scene.Get<bool>(o, "IsDeleted")));
        }

        [Fact]
        public void RemovingRelinksTheMoveableOccurrenceOfTheSharedBlock()
        {
            var scene = new Scene();
            var moveable = new ObjectBase();
            var removed = new ObjectBase();
            scene.Add(moveable, scene.NewSequence(0x200, 8), scene.P, scene.E, null);
            scene.Add(removed, scene.NewSequence(0x300, 8), scene.P, scene.E, moveable);
            // removed was put between E and moveable, so all three share E's block; IsMoveable
            // marks moveable as the one to relink.
            scene.Set(moveable, "IsMoveable", true);

            scene.Remove(new List<IObjectBase> { removed }, scene.P);

            Assert.Equal(new[] { scene.E }, scene.Occurrences.Children(scene.P));
            // moveable leaves torneTec_EIF_SWModule_Occurrence but appears under P in the
            // ServiceCall relation, and it is also marked deleted.
            Assert.Equal(new[] { moveable }, scene.Rel("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall").Children(scene.P));
            Assert.True(scene.Get<bool>(moveable, "IsDeleted"));
            Assert.False(scene.Get<bool>(scene.E, "IsDeleted"));
        }

        [Fact]
        public void AnOccurrenceWithoutABlockDoesNotStopTheOnesAfterIt()
        {
            var scene = new Scene();
            var parsed = scene.Parse(new List<IObjectBase> { scene.M })[0];
            var O1 = new ObjectBase();
            scene.Add(O1, scene.NewSequence(0x200, 8), scene.P, scene.E, null);

            // parsed comes first and was never added, so it has no block; O1 after it must still
            // be removed.
            scene.Remove(new List<IObjectBase> { parsed, O1 }, scene.P);

            Assert.True(scene.Get<bool>(parsed, "IsDeleted"));
            Assert.True(scene.Get<bool>(O1, "IsDeleted"));
            Assert.Equal(new[] { scene.E }, scene.Occurrences.Children(scene.P));
        }
    }
}
