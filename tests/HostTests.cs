/*
 * Checks that the parser generator, asked for with one empty Container in place of a handle and
 * flags, throws NotSupportedException.
 */
using System;
using TorneTec.Hbc.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void GeneratorAskedWithNoListedShapeThrows()
        {
            var scene = new Scene();

            Assert.Throws<NotSupportedException>(() => scene.Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser", new Container()));
        }
    }
}
