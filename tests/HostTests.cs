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
            var access = new Access(typeof(torneTec.EIF.Datahandler.OccurrenceParser.Generator.Generators).Assembly);

            Assert.Throws<NotSupportedException>(() => access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser", new Container()));
        }
    }
}
