/*
 * Exposes OccurrenceAdder.Generate as a generator. Construction from a list of two Containers
 * builds the OccurrenceAdder, and each later GenerateMultiple1 call checks its arguments against a
 * fixed schema and forwards them. The argument list is validated twice: once against ParameterSets
 * at construction and once against Usages on each call. A mismatch in either check throws
 * NotSupportedException. The constructor taking IInitializationInfo only records the two Access
 * objects; the OccurrenceAdder used by GenerateMultiple1 is created by InitializeParam.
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
	public class OccurrenceAdderGenerator : GeneratorBase<IObjectBase>
	{
		private Access                        dataKernel;
		private Access                        dataManagement;
		
		private torneTec.EIF.Datahandler.OccurrenceParser.Functions.OccurrenceAdder OccurrenceAdder;

        #region ".ctor"

        public OccurrenceAdderGenerator(IList args)
        {
            this.InitializeParam(args);
        }

        public void InitializeParam(IList args)
        {
            // CheckArgumentSchema yields the index of the parameter set that args match, or a
            // negative value when none matches. With one set here, 0 is the only usable result.
            int nUsageIndex = ArgumentParser.CheckArgumentSchema(args, OccurrenceAdderGenerator.ParameterSets);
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

            this.OccurrenceAdder = new torneTec.EIF.Datahandler.OccurrenceParser.Functions.OccurrenceAdder(_handle, _flags);        
        }
        #endregion

        #region ".ctor"

        public OccurrenceAdderGenerator(IInitializationInfo initInfo)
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
        /// <summary>
        /// n is not used. The results are whatever OccurrenceAdder.Generate yields for the five
        /// objects, which are passed in their argument order.
        /// </summary>
        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            int nUsageIndex = ArgumentParser.CheckArgumentSchema(args, OccurrenceAdderGenerator.Usages);
            switch (nUsageIndex)
            {
                case 0:
                    //ResultObjects[0] = Occurrences
                    return OccurrenceAdder.Generate((IObjectBase)args[0], (IObjectBase)args[1], (IObjectBase)args[2], (IObjectBase)args[3], (IObjectBase)args[4]);
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        public override string ToString()
        {
            return "torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceAdder";
        }
        /// <summary>
        /// InitializeParam switches on the row index, so the rows and the cases must stay in the
        /// same order.
        /// </summary>
        private static Type[][] ParameterSets = new Type[][]{
    	                      /* Parameter           */
    	                      new Type[]{typeof(Container), typeof(Container)},

    	                    };
        /// <summary>
        /// A single row of five IObjectBase, matching case 0 of GenerateMultiple1.
        /// </summary>
        private static Type[][] Usages        = new Type[][]{
    	                      /* Parameter           */
    	                      new Type[]{typeof(IObjectBase), typeof(IObjectBase), typeof(IObjectBase), typeof(IObjectBase), typeof(IObjectBase)}
    	                    };
	}
}
