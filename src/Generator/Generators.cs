/*
 * Registers three generator names with the framework and maps each name to a static factory that
 * builds the matching generator from the argument list.
 */
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using System.Collections;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datahandler.OccurrenceParser.Generator
{
	[GeneratorAttribute("torneTec_EIF_Datahandler_OccurrenceParser")]
	[GeneratorAttribute("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater")]
	[GeneratorAttribute("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceAdder")]
	public class Generators
	{
		/// <summary>
		/// Each provider ignores initInfo and passes args unchanged to the generator's list
		/// constructor. That constructor throws NotSupportedException when args fit none of its
		/// parameter sets.
		/// </summary>
		[GeneratorProvider("torneTec_EIF_Datahandler_OccurrenceParser")]
	    public static IGenerator<IObjectBase> OccurrenceParser(IInitializationInfo initInfo, IList args)
	    {
	      return new torneTec.EIF.Datahandler.OccurrenceParser.Generators.OccurrenceParserGenerator(args);	    
	    }
		/// <summary>
		/// The adder and updater providers both produce generators that wrap an OccurrenceAdder;
		/// they differ only in whether Generate or Update is called on it.
		/// </summary>
		[GeneratorProvider("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceAdder")]
	    public static IGenerator<IObjectBase> OccurrenceAdder(IInitializationInfo initInfo, IList args)
	    {
	      return new torneTec.EIF.Datahandler.OccurrenceParser.Generators.OccurrenceAdderGenerator(args);	    
	    }
		[GeneratorProvider("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater")]
	    public static IGenerator<IObjectBase> OccurrenceUpdater(IInitializationInfo initInfo, IList args)
	    {
	      return new torneTec.EIF.Datahandler.OccurrenceParser.Generators.OccurrenceUpdaterGenerator(args);	    
	    }
	}
}
