using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Datahandler.OccurrenceParser.Functions
{
    /// <summary>
    /// Finds the occurrences of modules: each opcode of a module that reads or writes memory,
    /// optionally only where one of the given addresses lies in the accessed range.
    /// </summary>
    public class OccurrenceParser
    {
        private OccurrenceTool Tool;

        public OccurrenceParser(Container Handle, Container Flags)
        {
            this.Tool = new OccurrenceTool(Handle, Flags);
        }

        /// <summary>
        /// Parses the modules that are the top nodes of the opcode relation.
        /// </summary>
        public IEnumerable<IObjectBase> Parse()
        {
            return this.Parse(this.Tool.iRelOpcode.TopNodes);
        }

        public IEnumerable<IObjectBase> Parse(IEnumerable<IObjectBase> iLstModules)
        {
            return this.Parse(iLstModules, null);
        }

        /// <summary>
        /// Each occurrence is added under its module and gets the opcode it was found at as its
        /// child, from where Update reads the address. With no addresses every accessing opcode
        /// counts.
        /// </summary>
        public IEnumerable<IObjectBase> Parse(IEnumerable<IObjectBase> iLstModules, List<UInt64> iLstAddresses)
        {
            List<IObjectBase> newOccurrences = new List<IObjectBase>();

            foreach (var iObjModule in iLstModules)
            {
                foreach (var iObjOpcode in this.Tool.iRelOpcode.Children(iObjModule))
                {
                    bool read = this.Accesses(iObjOpcode, this.Tool.iDatAddressMemReadValid, this.Tool.iDatAddressMemRead, this.Tool.iDatSizeMemReadValid, this.Tool.iDatSizeMemRead, iLstAddresses);
                    bool write = this.Accesses(iObjOpcode, this.Tool.iDatAddressMemWriteValid, this.Tool.iDatAddressMemWrite, this.Tool.iDatSizeMemWriteValid, this.Tool.iDatSizeMemWrite, iLstAddresses);
                    if (!read && !write)
                        continue;

                    var iObjOccurrence = this.Tool.iGenOccurrence.Generate(iObjModule, iObjOpcode);
                    this.Tool.iRelOccurrence.Add(iObjOccurrence, iObjModule);
                    this.Tool.iRelOccurrence2Occurrence.Add(iObjOpcode, iObjOccurrence);
                    newOccurrences.Add(iObjOccurrence);
                }
            }

            return newOccurrences;
        }

        /// <summary>
        /// The range is [address, address + size) when the size is valid, else the address alone.
        /// </summary>
        private bool Accesses(IObjectBase iObjOpcode, IDataAccessor<bool> iDatAddressValid, IDataAccessor<ulong> iDatAddress, IDataAccessor<bool> iDatSizeValid, IDataAccessor<ulong> iDatSize, List<UInt64> iLstAddresses)
        {
            if (!iDatAddressValid.GetValue(iObjOpcode))
                return false;
            if (iLstAddresses == null)
                return true;

            ulong address = iDatAddress.GetValue(iObjOpcode);
            if (!iDatSizeValid.GetValue(iObjOpcode))
                return iLstAddresses.Contains(address);

            ulong size = iDatSize.GetValue(iObjOpcode);
            return iLstAddresses.Any(a => a >= address && a - address < size);
        }
    }
}
