// Stand-in for the host's framework (torneTec.EIF), which can't be had here: the argument parser,
// the tools and the definitions that the plug-in calls, and nothing more of the real framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Tools
{
    public static class ArgumentParser
    {
        /// <summary>The index of the first schema with as many types as args, each arg an instance of
        /// its type (null fits a reference type); else -1.</summary>
        public static int CheckArgumentSchema(IList args, Type[][] schemas)
        {
            for (int i = 0; i < schemas.Length; i++)
            {
                Type[] schema = schemas[i];
                if (schema.Length == args.Count && schema.Select((type, j) => args[j] == null ? !type.IsValueType : type.IsInstanceOfType(args[j])).All(fits => fits))
                    return i;
            }
            return -1;
        }
    }
}

namespace torneTec.EIF.Tools.Base
{
    public class Tool
    {
        public Tool(Container Handle, Container Flags)
        {
            this.Access = Handle.Get<Access>();
        }

        public Access Access { get; }

        /// <summary>Unlinks the objects from every stored relation.</summary>
        public void Delete(IEnumerable<IObjectBase> objects)
        {
            foreach (IObjectBase obj in objects.ToList())
                foreach (var relation in this.Access.StoredRelations.Values)
                    relation.Unlink(obj);
        }
    }
}

namespace torneTec.EIF.Tools.Occurrence
{
    /// <summary>The relations, generators and data that the occurrence functions work on.</summary>
    public class OccurrenceParser
    {
        public enum ErrorTypes { None, InvalidData, Else }

        public static ErrorTypes OccErrorType;

        public Container Handle;
        public Container Flags;
        public Access Access;
        public IRelationAccessor iRelOpcode;
        public IRelationAccessor iRelOpcodeSequence;
        public IRelationAccessor iRelOpcodeSequenceExecute;
        public IRelationAccessor iRelOpcodeInner;
        public IRelationAccessor iRelOccurrence;
        public IRelationAccessor iRelOpcodeModification;
        public IRelationAccessor iRelSegment;
        public IRelationAccessor iRelMemory;
        public IGenerator<IObjectBase> iGenSegment;
        public IGenerator<IObjectBase> iGenMemory;
        public IGenerator<IObjectBase> iGenOpcodeParserOpcodeModification;
        public IDataAccessor<bool> iDatIsDeleted;

        public OccurrenceParser(Container Handle, Container Flags)
        {
            this.Handle = Handle;
            this.Flags = Flags;
            this.Access = Handle.Get<Access>();
            DataAspect data = this.Access.DataAspect;
            this.iRelOpcode = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode");
            this.iRelOpcodeSequence = data.GetRelationAccessor("torneTec_EIF_Opcode_Sequence");
            this.iRelOpcodeSequenceExecute = this.iRelOpcodeSequence;
            this.iRelOpcodeInner = data.GetRelationAccessor("torneTec_EIF_Opcode_Inner");
            this.iRelOccurrence = data.GetRelationAccessor("torneTec_EIF_SWModule_Occurrence");
            this.iRelOpcodeModification = data.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode_Modification");
            this.iRelSegment = data.GetRelationAccessor("torneTec_EIF_Segment");
            this.iRelMemory = data.GetRelationAccessor("torneTec_EIF_Memory");
            this.iGenSegment = data.GetGenerator<IObjectBase>("torneTec_EIF_Segment", Handle);
            this.iGenMemory = data.GetGenerator<IObjectBase>("torneTec_EIF_Memory", Handle);
            this.iGenOpcodeParserOpcodeModification = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OpcodeParser_OpcodeModifier", Handle, Flags);
            this.iDatIsDeleted = data.GetDataAccessor<bool>("IsDeleted");
        }
    }
}

namespace torneTec.EIF.Messages.Definitions.Interfaces
{
    public interface IFMessagesProgress { }
    public interface IFMessages { }
    public class IFMessagesProgressDefault : IFMessagesProgress { }
    public class IFMessagesDefault : IFMessages { }
}

namespace torneTec.EIF.Dataobject.Definitions.Segment
{
    public enum Flags { Code }
}

namespace torneTec.EIF.Dataobject.Definitions.Memory
{
    public enum Flags { Code }
}
