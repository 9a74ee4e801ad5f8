/*
 * Exposes OccurrenceAdder.Update as a generator. It is built the same way as the adder generator
 * but forwards to Update instead of Generate. Construction from a list of two Containers creates
 * the OccurrenceAdder. Each GenerateMultiple1 call must then pass one IObjectBase and one
 * IList<object>, or NotSupportedException is thrown. The IInitializationInfo constructor only
 * records the two Access objects.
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
	public class OccurrenceUpdaterGenerator : GeneratorBase<IObjectBase>
	{
		private Access                        dataKernel;
		private Access                        dataManagement;
		
		private torneTec.EIF.Datahandler.OccurrenceParser.Functions.OccurrenceAdder OccurrenceAdder;

        #region ".ctor"

        public OccurrenceUpdaterGenerator(IList args)
        {
            this.InitializeParam(args);
        }

        public void InitializeParam(IList args)
        {
            // Index 0, the only row of ParameterSets, is the only value the switch acts on. The
            // default branch returns without creating the OccurrenceAdder.
            int nUsageIndex = ArgumentParser.CheckArgumentSchema(args, OccurrenceUpdaterGenerator.ParameterSets);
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

        public OccurrenceUpdaterGenerator(IInitializationInfo initInfo)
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
        /// n is ignored. The object and the list are passed to Update in argument order, and its
        /// results are returned as they are.
        /// </summary>
        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            int nUsageIndex = ArgumentParser.CheckArgumentSchema(args, OccurrenceUpdaterGenerator.Usages);
            switch (nUsageIndex)
            {
                case 0:
                    //ResultObjects[0] = Update
                    return OccurrenceAdder.Update((IObjectBase)args[0], (IList<object>)args[1]);
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        /// <summary>
        /// Same name as the provider that creates this generator.
        /// </summary>
        public override string ToString()
        {
            return "torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater";
        }
        private static Type[][] ParameterSets = new Type[][]{
    	                      /* Parameter           */
    	                      new Type[]{typeof(Container), typeof(Container)},

    	                    };
        /// <summary>
        /// Row 0 is the argument shape that case 0 of GenerateMultiple1 casts to.
        /// </summary>
        private static Type[][] Usages        = new Type[][]{
    	                      /* Parameter           */
    	                      new Type[]{typeof(IObjectBase), typeof(IList<object>)}
    	                    };
	}
}
