/*
 * Exposes the three OccurrenceParser.Parse overloads as one generator. The list constructor checks
 * for two Containers and builds the OccurrenceParser. GenerateMultiple1 then matches each call's
 * arguments against GeneratorParameterSets, and the index of the matching row selects the
 * overload. A call that fits no row reaches the throw after the switch. The IInitializationInfo
 * constructor only stores the two Access objects.
 */
using System;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;
using System.Collections;

using torneTec.EIF.Datahandler.OccurrenceParser.Functions;
using torneTec.EIF.Tools;

namespace torneTec.EIF.Datahandler.OccurrenceParser.Generators
{
	public class OccurrenceParserGenerator : GeneratorBase<IObjectBase>
	{
		private Access dataKernel;
		private Access dataManagement;		
		private torneTec.EIF.Datahandler.OccurrenceParser.Functions.OccurrenceParser OccurrenceParser;

        #region ".ctor"

        public OccurrenceParserGenerator(IList args)
        {
            this.InitializeParam(args);
        }

        public void InitializeParam(IList args)
        {
            // Any result below zero means args fit no parameter set, and construction fails with
            // NotSupportedException.
            int nUsageIndex = ArgumentParser.CheckArgumentSchema(args, OccurrenceParserGenerator.ParameterSets);
            if(nUsageIndex<0){
                throw new System.NotSupportedException();
            }

            Container _handle = null;
            Container _flags = null;

            switch (nUsageIndex)
            {
                case 0:
                    _handle = (Container)args[0];
                    _flags = (Container)args[1];
                    break;

                default:
                    return;
            }

            this.OccurrenceParser = new torneTec.EIF.Datahandler.OccurrenceParser.Functions.OccurrenceParser(_handle, _flags);
        }
        #endregion

        #region ".ctor"

        public OccurrenceParserGenerator(IInitializationInfo initInfo)
        {
            this.dataKernel = initInfo.BaseAccess;
            this.dataManagement = initInfo.Access;

            this.InitAccessors();
        }

      #region InitAccessors
      private void InitAccessors()
      {
        
      }
      #endregion
        #endregion

        #region IGenerator Member
        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            // Rows map to cases by position. A single object sequence gives 0, an empty argument
            // list gives 1, and objects plus a UInt64 sequence give 2.
            int nUsageIndex = ArgumentParser.CheckArgumentSchema(args, OccurrenceParserGenerator.GeneratorParameterSets);
            switch (nUsageIndex)
            {
                case 0:
                    //ResultObjects[0] = Module
                    return OccurrenceParser.Parse((IEnumerable<IObjectBase>)args[0]);
                case 1:
                    return OccurrenceParser.Parse();
                case 2:
                    // ResultObjects[0] = Module
                    return OccurrenceParser.Parse((IEnumerable<IObjectBase>)args[0],
                        new List<UInt64>((IEnumerable<UInt64>)args[1]));
            }
            // Reached for a negative index and for any index that has no case.
            throw new NotSupportedException();
        }
        #endregion

        public override string ToString()
        {
            return "torneTec_EIF_Datahandler_OccurrenceParser";
        }
        private static Type[][] ParameterSets = new Type[][]{
	                      /* Parameter           */
	                      new Type[]{typeof(Container), typeof(Container)}
	                    };

        /// <summary>
        /// Reordering these rows changes which Parse overload a given argument list reaches.
        /// </summary>
        private static Type[][] GeneratorParameterSets  = new Type[][]{
	                      /* Parameter           */
	                      new Type[]{typeof(IEnumerable<IObjectBase>)}, 
                          new Type[0],
                          new Type[]{typeof(IEnumerable<IObjectBase>), typeof(IEnumerable<UInt64>)}
	                    };
	}
}
