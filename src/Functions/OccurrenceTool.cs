/*
 * Gathers, for the occurrence functions, the relation accessors, data accessors, generators and
 * message sinks they share, all resolved once from a Handle container and a Flags container. The
 * constructor hands both containers to Initialize, which keeps clones of them and fills every
 * field; callers then read the fields directly. Most data accessors and two generators are first
 * looked up in the Handle under a key, and are built through Access.DataAspect only when the
 * Handle yields null, so a caller can supply its own. All relations except iRelOpcode are always
 * built from the DataAspect against the cloned Handle.
 */
using System;
using torneTec.EIF.Messages.Definitions.Interfaces;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;

using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Tools;
namespace torneTec.EIF.Datahandler.OccurrenceParser.Functions
{
   /// <summary>
   /// Shared accessors and tools for the occurrence functions.
   /// </summary>
   internal class OccurrenceTool
   { 
      /// <summary>
      /// Clones of the containers given to Initialize. The DataAspect relation accessors are built
      /// against this cloned Handle, while the data accessor lookups and the generator fallbacks
      /// use the container that was passed in.
      /// </summary>
      internal Container Handle;
      internal Container Flags;
      /// <summary>
      /// Taken from the Handle that was passed in. Its DataAspect supplies every relation, and
      /// every data accessor or generator that the Handle does not provide.
      /// </summary>
      internal Access Access;
      
      // relations
      internal IRelationAccessor iRelOpcode;
      internal IRelationAccessor iRelOpcode2Opcode;
      internal IRelationAccessor iRelOccurrence2Opcode;
      internal IRelationAccessor iRelOccurrence2Occurrence;
      internal IRelationAccessor iRelOpcodeModification;
      internal IRelationAccessor iRelOccurrence;      
      internal IRelationAccessor iRelOpcodeModified;
      // data accessors
      internal IDataAccessor<string> iDatName;
      internal IDataAccessor<ulong> iDatAddress;
      internal IDataAccessor<ulong> iDatAddressMemRead;
      internal IDataAccessor<ulong> iDatAddressMemWrite;
      internal IDataAccessor<ulong> iDatSizeMemRead;
      internal IDataAccessor<ulong> iDatSizeMemWrite;
      internal IDataAccessor<bool> iDatAddressMemReadValid;
      internal IDataAccessor<bool> iDatAddressMemWriteValid;
      internal IDataAccessor<bool> iDatSizeMemReadValid;
      internal IDataAccessor<bool> iDatSizeMemWriteValid;
      // tools
      internal IFMessagesProgress iMessagesProgress;
      internal IFMessages iMessages;
      internal IDataAccessor<uint> iDatFlags;
      internal IGenerator<IObjectBase> iGenOccurrence;
      internal IGenerator<IObjectBase> iGenOpcodeSequence;
      internal IGenerator<IObjectBase> iGenOpcodeParserOpcodeModification;

      public OccurrenceTool(Container Handle, Container Flags)
      {
          this.Initialize(Handle, Flags);
      }
      /// <summary>
      /// Public, so it can be called again to rebind the tool to other containers; each call
      /// reassigns every field.
      /// </summary>
      public void Initialize(Container Handle, Container Flags)
      {
         this.Handle = Handle.Clone();
         this.Flags = Flags.Clone();
         // Must be resolved first, because every DataAspect call below goes through this Access.
         this.Access = Handle.Get<TorneTec.Hbc.Data.Access>();
         // relations
         iRelOpcode = Handle.Get<TorneTec.Hbc.Data.IRelationAccessor>("torneTec_EIF_Opcode");
         iRelOpcode2Opcode = this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode", this.Handle);
         iRelOccurrence2Opcode = this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode", this.Handle);
         iRelOccurrence2Occurrence = this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule_Occurrence", this.Handle);
         iRelOpcodeModification = this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode_Modification", this.Handle);
         iRelOccurrence = this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Occurrence", this.Handle);
         iRelOpcodeModified = this.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode_Modified", this.Handle);
         // data accessors
         this.iDatAddress = Handle.Get<IDataAccessor<ulong>>("Address") ?? this.Access.DataAspect.GetDataAccessor<ulong>("Address");
         this.iDatFlags = Handle.Get<IDataAccessor<uint>>("Flags") ?? this.Access.DataAspect.GetDataAccessor<uint>("Flags");
         this.iDatName = Handle.Get<IDataAccessor<string>>("Name") ?? this.Access.DataAspect.GetDataAccessor<string>("Name");
         this.iDatAddressMemRead = Handle.Get<IDataAccessor<ulong>>("AddressMemRead") ?? this.Access.DataAspect.GetDataAccessor<ulong>("AddressMemRead");
         this.iDatAddressMemWrite = Handle.Get<IDataAccessor<ulong>>("AddressMemWrite") ?? this.Access.DataAspect.GetDataAccessor<ulong>("AddressMemWrite");
         this.iDatSizeMemRead = Handle.Get<IDataAccessor<ulong>>("SizeMemRead") ?? this.Access.DataAspect.GetDataAccessor<ulong>("SizeMemRead");
         this.iDatSizeMemWrite = Handle.Get<IDataAccessor<ulong>>("SizeMemWrite") ?? this.Access.DataAspect.GetDataAccessor<ulong>("SizeMemWrite");
         this.iDatAddressMemReadValid = Handle.Get<IDataAccessor<bool>>("AddressMemReadValid") ?? this.Access.DataAspect.GetDataAccessor<bool>("AddressMemReadValid");
         this.iDatAddressMemWriteValid = Handle.Get<IDataAccessor<bool>>("AddressMemWriteValid") ?? this.Access.DataAspect.GetDataAccessor<bool>("AddressMemWriteValid");
         this.iDatSizeMemReadValid = Handle.Get<IDataAccessor<bool>>("SizeMemReadValid") ?? this.Access.DataAspect.GetDataAccessor<bool>("SizeMemReadValid");
         this.iDatSizeMemWriteValid = Handle.Get<IDataAccessor<bool>>("SizeMemWriteValid") ?? this.Access.DataAspect.GetDataAccessor<bool>("SizeMemWriteValid");
         // The Handle is searched under a different key than the generator name used for the
         // DataAspect fallback. The fallback receives the original Handle and Flags, not the
         // clones.
         this.iGenOccurrence = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_TSystem_Occurrence") 
             ?? Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_SWModule_Occurrence", Handle, Flags);
         this.iGenOpcodeSequence = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Opcode_Sequence") ?? Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_Opcode_Sequence", Handle, Flags);
         // No Handle override is consulted for this generator; it is always built from the
         // DataAspect.
         this.iGenOpcodeParserOpcodeModification = Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OpcodeParser_OpcodeModifier", Handle, Flags);

         // tools
         this.iMessagesProgress = Handle.Get<IFMessagesProgress>() ?? new torneTec.EIF.Messages.Definitions.Interfaces.IFMessagesProgressDefault();
         this.iMessages = Handle.Get<IFMessages>() ?? new torneTec.EIF.Messages.Definitions.Interfaces.IFMessagesDefault();
       }
      
      /// <summary>
      /// Returns a fixed identifier that does not depend on the containers.
      /// </summary>
      public override string ToString()
      {
          return "torneTec_EIF_Datahandler_OccurrenceTools";
      }
   }
}
