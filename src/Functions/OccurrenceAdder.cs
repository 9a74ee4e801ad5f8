/*
 * Links occurrence objects to opcode modification blocks in a shared data model and unlinks them
 * again, keeping each block's segment and memory objects in step. Generate finds or creates a
 * block for a new occurrence, attaches the occurrence's opcode sequence to it, rebuilds the
 * block's segment and memory, and inserts the occurrence under its parent. Update regenerates the
 * opcode sequence at the occurrence's address and swaps the block's memory. Remove flags an
 * occurrence, its block and related objects as deleted and repositions moveable siblings. All of
 * this goes through one OccurrenceParser tool and one base Tool built over the same cloned handle.
 * Generate reports failure through the static OccErrorType, so callers read it after each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Tools;
using torneTec.EIF.Tools.Base;
using torneTec.EIF.Tools.Occurrence;
using SegmentFlag = torneTec.EIF.Dataobject.Definitions.Segment.Flags;
using MemoryFlag = torneTec.EIF.Dataobject.Definitions.Memory.Flags;

namespace torneTec.EIF.Datahandler.OccurrenceParser.Functions
{
    public class OccurrenceAdder
    {
        /// <summary>
        /// Source of the relation accessors, generators and IsDeleted accessor that every method
        /// uses.
        /// </summary>
        protected torneTec.EIF.Tools.Occurrence.OccurrenceParser Tool;
        /// <summary>
        /// Used for deleting objects and for one accessor lookup in Update.
        /// </summary>
        private Tool BaseTool;


        public OccurrenceAdder(Container Handle, Container Flags)
        {
            // Both tools receive this same clone rather than Handle itself, so their accessors act
            // on one shared handle.
            Container newHandle = Handle.Clone();

            this.Tool = new torneTec.EIF.Tools.Occurrence.OccurrenceParser(newHandle, Flags);
            this.BaseTool = new Tool(newHandle, Flags);
        }

        /// <summary>
        /// Returns a list holding iObjectOccurrence once it has a modification block and has been
        /// inserted under iObjectParent, or an empty list on failure. The cause of a failure is
        /// left in the static OccErrorType.
        /// </summary>
        public IEnumerable<IObjectBase> Generate(IObjectBase iObjectOccurrence, IObjectBase iObjectOpcodeSequence, IObjectBase iObjectParent, IObjectBase iObjOccurrenceFirst, IObjectBase iObjOccurrenceNext)
        {
            // OccErrorType is static and shared by every parser, so it is reset here before any
            // early return can set it.
            torneTec.EIF.Tools.Occurrence.OccurrenceParser.OccErrorType = torneTec.EIF.Tools.Occurrence.OccurrenceParser.ErrorTypes.None;

            List<IObjectBase> newOccurrences = new List<IObjectBase>();

            IObjectBase iObjOpcodeSequenceMod = null;
            IObjectBase iObjOpcodeSequenceBefore = null;

            // iLstInList holds the parent's occurrences in the range from iObjOccurrenceFirst to
            // iObjOccurrenceNext, in relation order.
            var iRelOccurrence = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Area", this.Tool.Handle, this.Tool.iRelOccurrence, iObjOccurrenceFirst, iObjOccurrenceNext, false);
            var iLstInList = new List<IObjectBase>(iRelOccurrence.Children(iObjectParent));
            var iRelOpcodeModificationBlocks = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", this.Tool.Handle,
                new IRelationAccessor[] { this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodesConstant", this.Tool.Handle, iLstInList),
                this.Tool.iRelOpcodeModification });
            // The last modification block reached from any occurrence in the range is reused if
            // one exists.
            iObjOpcodeSequenceMod = iRelOpcodeModificationBlocks.TopNodes.LastOrDefault();

            // Only when the range gives no block is the block of the following occurrence taken
            // instead.
            if (iObjOpcodeSequenceMod == null && iObjOccurrenceNext != null)
                iObjOpcodeSequenceBefore = this.Tool.iRelOpcodeModification.Children(iObjOccurrenceNext).FirstOrDefault();

            // Chaining iRelOpcode with itself reaches the opcodes two levels below an occurrence.
            var iRelOpcode = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", this.Tool.Handle, new IRelationAccessor[] { this.Tool.iRelOpcode, this.Tool.iRelOpcode });
            
            //Check if flag is set that there is already an opcode sequence to be used
            if (iObjOpcodeSequenceMod != null || iObjOpcodeSequenceBefore != null)
            {
                // An existing block is used as found: nothing is generated in this branch and
                // control goes on to the attach step below.
                if (iObjOpcodeSequenceMod != null )
                {
                    IEnumerable<IObjectBase> iObjOpcodes2 = this.Tool.iRelOccurrence.Children(iObjOpcodeSequenceMod);
                }
                if (iObjOpcodeSequenceBefore != null)
                {
                    IEnumerable<IObjectBase> iObjOpcodes2 = this.Tool.iRelOccurrence.Children(iObjOpcodeSequenceBefore);
                }
            }
            else
            {
                //Parse the relevant Opcode Sequences to find an Opcode Modification Block that matches the current
                for (int i = 0; i < iLstInList.Count; i++)
                {
                    // i is the window length minus one and j its start, so shorter windows are
                    // tried first, leftmost first. For three occurrences the order is
                    // [0],[1],[2],[0..1],[1..2],[0..2].
                    for (int j = 0; j+i < iLstInList.Count; j++)
                    {
                        var iObjFrom = iLstInList[j];
                        var iObjTo = iLstInList[j + i];

                        // Opcodes under the window's last occurrence, reached through the
                        // two-level chain.
                        var iObjToOpcodes = iRelOpcode.Children(iObjTo);
                        // Accessor that restricts iRelOpcode to the end occurrence's opcodes, so
                        // Children of the window start gives the opcodes both ends share.
                        var iRelOpcodeInverse = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode_Area_Function", this.Tool.Handle, this.Tool.iRelOpcode,
                            this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodesConstant", this.Tool.Handle, iObjToOpcodes));

                        IEnumerable<IObjectBase> iObjNewOpcodes = iRelOpcodeInverse.Children(iObjFrom);

                        // When nothing is shared, the last opcode of the window end is used by
                        // itself; if the end has no opcodes at all this window is skipped and the
                        // next one of the same length is tried.
                        if (!iObjNewOpcodes.Any())
                        {
                            //if we just want to add it at the end of the sequence we just want to search for equality at the end
                            if (!iObjToOpcodes.Any())
                                continue;

                            iObjNewOpcodes = new List<IObjectBase> { iObjToOpcodes.Last() };
                        }

                        //At least one entry in the opcodes --> we found a match
                        if (iObjNewOpcodes.Any())
                        {
                            // A null block means the generator rejected these opcodes, and the
                            // loop moves on to the next window.
                            iObjOpcodeSequenceMod = this.Tool.iGenOpcodeParserOpcodeModification.Generate(iObjNewOpcodes);

                            if (iObjOpcodeSequenceMod != null)
                            {
                                //Move Segment to the Parse Result
                                for (int b = j; b <= i + j; b++)
                                {
                                    // Every occurrence from j to j+i, ends included, is linked to
                                    // the new block.
                                    this.Tool.iRelOpcodeModification.Add(iObjOpcodeSequenceMod, iLstInList[b]);
                                }

                                if(j+i+1 < iLstInList.Count)
                                {
                                    // The insertion point moves past the window, so the new
                                    // occurrence is placed after it. For [A,B,C] with window
                                    // [A..B] it goes before C; when the window ends the list, the
                                    // caller's value stays.
                                    iObjOccurrenceNext = iLstInList[j + i + 1];
                                }

                                var iRelOpcodeSeqMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceMod, this.Tool.iRelOpcode);
                                var iRelOpcodeInnMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceMod, this.Tool.iRelOpcodeInner);
                                // One code segment is generated over the block's inner opcode top
                                // nodes, registered, and linked to the block.
                                var iSegCodeModif = this.Tool.iGenSegment.GenerateMultiple(1, iRelOpcodeInnMod, "OpcodeModification", SegmentFlag.Code);

                                this.Tool.iRelSegment.Add(iSegCodeModif);
                                this.Tool.iRelSegment.Add(iSegCodeModif, iObjOpcodeSequenceMod);

                                break;
                            }
                        }
                    }

                    // Stops the outer loop as soon as any window length has produced a block.
                    if (iObjOpcodeSequenceMod != null)
                        break;
                }

                // No window matched, so a block is built from the following occurrence's opcodes
                // instead.
                if (iObjOpcodeSequenceMod == null && iObjOccurrenceNext != null )
                {
                    // One level of iRelOpcode here, unlike the two-level chain used in the window
                    // search.
                    var iLstOpcodes = this.Tool.iRelOpcode.Children(iObjOccurrenceNext);

                    //no opcode to compare to --> cannot create opcode modification
                    if (!iLstOpcodes.Any())
                    {
                        // Without opcodes no block can be generated, so the call ends with the
                        // generic error and an empty list.
                        torneTec.EIF.Tools.Occurrence.OccurrenceParser.OccErrorType = torneTec.EIF.Tools.Occurrence.OccurrenceParser.ErrorTypes.Else;
                        return newOccurrences;
                    }

                    iObjOpcodeSequenceBefore = this.Tool.iGenOpcodeParserOpcodeModification.Generate(iLstOpcodes);

                    if (iObjOpcodeSequenceBefore != null)
                    {
                        // Only the following occurrence is linked to this block;
                        // iObjOccurrenceNext itself is unchanged.
                        this.Tool.iRelOpcodeModification.Add(iObjOpcodeSequenceBefore, iObjOccurrenceNext);

                        var iRelOpcodeSeqMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceBefore, this.Tool.iRelOpcode);
                        var iRelOpcodeInnMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceBefore, this.Tool.iRelOpcodeInner);
                        var iSegCodeModif = this.Tool.iGenSegment.GenerateMultiple(1, iRelOpcodeInnMod, "OpcodeModification", SegmentFlag.Code);

                        this.Tool.iRelSegment.Add(iSegCodeModif);
                        this.Tool.iRelSegment.Add(iSegCodeModif, iObjOpcodeSequenceBefore);
                    }
                    else
                    {
                        // The generator returned no block, so the call fails with the generic
                        // error.
                        torneTec.EIF.Tools.Occurrence.OccurrenceParser.OccErrorType = torneTec.EIF.Tools.Occurrence.OccurrenceParser.ErrorTypes.Else;
                        return newOccurrences;
                    }
                }
            }
            //Occurrence found or inserted before
            if (iObjOpcodeSequenceMod != null)
            {
                // Attach step for a found or generated block: the opcode sequence is placed under
                // the block, positioned by opseqmod.
                var iRelOpcodeSeq = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence", this.Tool.Handle, this.Tool.Flags);

                // Position comes from the following occurrence's opcode sequence, which is the
                // moved insertion point when a window matched.
                var opseqmod = this.Tool.iRelOpcodeSequence.Children(iObjOccurrenceNext).FirstOrDefault();

                //Move the Opcode Sequence Object to the Opcode Occurrence Relation
                if (!iRelOpcodeSeq.Add(iObjectOpcodeSequence, iObjOpcodeSequenceMod, opseqmod).Succeeded)
                {
                    // A failed add ends the call with InvalidData and an empty list before the
                    // occurrence is linked to anything.
                    torneTec.EIF.Tools.Occurrence.OccurrenceParser.OccErrorType = torneTec.EIF.Tools.Occurrence.OccurrenceParser.ErrorTypes.InvalidData;
                    return newOccurrences;
                }

                // Links the occurrence to its opcode sequence. Update later reads this link as the
                // sequence border.
                this.Tool.iRelOpcodeSequence.Add(iObjectOpcodeSequence, iObjectOccurrence);

                var iSegment = this.Tool.iRelSegment.Children(iObjOpcodeSequenceMod);
                var iMemory = this.Tool.iRelMemory.Children(iObjOpcodeSequenceMod);

                // Segments and memory currently under the block are deleted so they can be rebuilt
                // from its updated opcode tree.
                this.BaseTool.Delete(iSegment);
                this.BaseTool.Delete(iMemory);

                var iRelOpcodeSeqMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceMod, this.Tool.iRelOpcode);
                var iRelOpcodeInnMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceMod, this.Tool.iRelOpcodeInner);
                // New segment over inner opcode top nodes, new memory over opcode top nodes, one
                // of each.
                var iSegCodeModif = this.Tool.iGenSegment.GenerateMultiple(1, iRelOpcodeInnMod, "OpcodeModification", SegmentFlag.Code);
                var iMemCodeModif = this.Tool.iGenMemory.GenerateMultiple(1, iRelOpcodeSeqMod, MemoryFlag.Code);

                this.Tool.iRelMemory.Add(iMemCodeModif);
                this.Tool.iRelSegment.Add(iSegCodeModif);
                // Set makes the fresh segment and memory the block's children after the deletions
                // above.
                this.Tool.iRelSegment.Set(iObjOpcodeSequenceMod, iSegCodeModif);
                this.Tool.iRelMemory.Set(iObjOpcodeSequenceMod, iMemCodeModif);

                // Set leaves the occurrence linked to exactly this one block.
                this.Tool.iRelOpcodeModification.Set(iObjectOccurrence, new[] { iObjOpcodeSequenceMod });
            }
            else if (iObjOpcodeSequenceBefore != null) //New Occurrence must be created
            {
                var iRelOpcodeSeq = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence", this.Tool.Handle, this.Tool.Flags);

                // Same steps as above, except the position is the first execute-sequence child of
                // the block itself, not of the following occurrence.
                var opseqmod = this.Tool.iRelOpcodeSequenceExecute.Children(iObjOpcodeSequenceBefore).FirstOrDefault();

                if (!iRelOpcodeSeq.Add(iObjectOpcodeSequence, iObjOpcodeSequenceBefore, opseqmod).Succeeded)
                {
                    torneTec.EIF.Tools.Occurrence.OccurrenceParser.OccErrorType = torneTec.EIF.Tools.Occurrence.OccurrenceParser.ErrorTypes.InvalidData;
                    return newOccurrences;
                }

                this.Tool.iRelOpcodeSequence.Add(iObjectOpcodeSequence, iObjectOccurrence);

                var iSegment = this.Tool.iRelSegment.Children(iObjOpcodeSequenceBefore);
                var iMemory = this.Tool.iRelMemory.Children(iObjOpcodeSequenceBefore);

                this.BaseTool.Delete(iSegment);
                this.BaseTool.Delete(iMemory);

                var iRelOpcodeSeqMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceBefore, this.Tool.iRelOpcode);
                var iRelOpcodeInnMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, iObjOpcodeSequenceBefore, this.Tool.iRelOpcodeInner);
                var iSegCodeModif = this.Tool.iGenSegment.GenerateMultiple(1, iRelOpcodeInnMod, "OpcodeModification", SegmentFlag.Code);
                var iMemCodeModif = this.Tool.iGenMemory.GenerateMultiple(1, iRelOpcodeSeqMod, MemoryFlag.Code);

                this.Tool.iRelMemory.Add(iMemCodeModif);
                this.Tool.iRelSegment.Add(iSegCodeModif);

                this.Tool.iRelSegment.Set(iObjOpcodeSequenceBefore, iSegCodeModif);
                this.Tool.iRelMemory.Set(iObjOpcodeSequenceBefore, iMemCodeModif);

                this.Tool.iRelOpcodeModification.Set(iObjectOccurrence, new[] { iObjOpcodeSequenceBefore });
            }

            //check if the occurrence has an Opcode Modification block
            if (this.Tool.iRelOpcodeModification.Children(iObjectOccurrence).Any())
            {
                // The presence of a block decides success, so an occurrence that already had one
                // also succeeds here.
                newOccurrences.Add(iObjectOccurrence);

                // Inserts the occurrence under the parent before iObjOccurrenceNext, which may
                // have moved past the matched window.
                this.Tool.iRelOccurrence.Add(iObjectOccurrence, iObjectParent, iObjOccurrenceNext);
            }

            return newOccurrences;
        }

        /// <summary>
        /// Regenerates the opcode sequence for an occurrence and swaps its block's memory. Returns
        /// the occurrence on success, otherwise a one-element list holding null.
        /// </summary>
        public IEnumerable<IObjectBase> Update(IObjectBase iObjectOccurrence, IList<object> Arguments)
        {
            // Failure marker: a single null entry, not an empty list.
            List<IObjectBase> noOccurrences = new List<IObjectBase> { null };
            List<IObjectBase> newOccurrences = new List<IObjectBase>();

            var OpcodeSequenceFromBefore = this.Tool.iRelOpcodeModification.Children(iObjectOccurrence).FirstOrDefault();
            var OpcodeSequenceBorder = this.Tool.iRelOpcodeSequence.Children(iObjectOccurrence).FirstOrDefault();

            // Both links that Generate creates are required: the modification block and the opcode
            // sequence border.
            if (OpcodeSequenceFromBefore == null || OpcodeSequenceBorder == null)
            {
                return noOccurrences;
            }

            // The generator is bound to the occurrence's parent module, read through
            // ParentSWModule.
            IDataAccessor<IObjectBase> iDatParentModule = this.Tool.Access.DataAspect.GetDataAccessor<IObjectBase>("ParentSWModule");
            var iObjParentModule = iDatParentModule.GetValue(iObjectOccurrence);

            IGenerator<IObjectBase> iGenOpcodeParser = this.Tool.Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_ACM_Opcode_Sequence",
                                this.Tool.Handle, iObjParentModule, this.Tool.Flags);

            IDataAccessor<ulong> iDatAddress = this.Tool.Access.DataAspect.GetDataAccessor<ulong>("Address");
            var iRelModuleOccurrence = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule_Occurrence",
                                this.Tool.Handle);
            // First throws when the occurrence has no module-occurrence child, so such an
            // occurrence cannot be updated.
            var iObjOccToSearch = iRelModuleOccurrence.Children(iObjectOccurrence).First();

            //Generate corresponding opcode parser object
            IObjectBase iObjNewOpcodeSequenceOccurrence = iGenOpcodeParser.Generate(OpcodeSequenceBorder,
                                new List<object> { iDatAddress.GetValue(iObjOccToSearch), Arguments[0] });

            // The generator is called with the border plus the module occurrence's Address and
            // Arguments[0], so Arguments needs at least one entry. A null result fails the update.
            if (iObjNewOpcodeSequenceOccurrence == null)
            {
                return noOccurrences;
            }

            var iRelOpcodeSeqMod = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", this.Tool.Handle, OpcodeSequenceFromBefore, this.Tool.iRelOpcode);

            var iLstMemory = this.Tool.iRelMemory.Children(OpcodeSequenceFromBefore);

            // Candidate memory, built over the block's opcode top nodes just like the memory made
            // in Generate.
            var iMemFinal = this.Tool.iGenMemory.GenerateMultiple(1, iRelOpcodeSeqMod, MemoryFlag.Code);

            // Passed as the insert callback; it always returns null, so the comparison adds no
            // objects.
            Func<ulong, ulong, List<IObjectBase>, IObjectBase> NoInsertingIntersection = (AddressNew, AddressEndNew, Sources) => { return null; };

            // Compares the block's current memory with the candidate through the segmentable
            // relation named First,Second,IntersectingSetInv.
            IRelationAccessor IntersectingSetInv = this.BaseTool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable",
                                            this.Tool.Handle, this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodesConstant", this.Tool.Handle, iLstMemory),
                                            this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodesConstant", this.Tool.Handle, iMemFinal),
                                            NoInsertingIntersection, "First,Second,IntersectingSetInv");
            // Any resulting top node rejects the update; the candidate memory is deleted so it is
            // not left behind.
            if(IntersectingSetInv.TopNodes.Any())
            {
                this.BaseTool.Delete(iMemFinal);
                return noOccurrences;
            }

            // Both sets are copied to lists before any removal, so the relation changes below
            // cannot alter what is being iterated.
            IList<IObjectBase> iLstMemoryOld = iLstMemory.ToList();
            IList<IObjectBase> iLstMemoryNew = iMemFinal.ToList();

            //replace memory elements
            this.Tool.iRelMemory.Remove(iLstMemoryOld);
            // Old memory is unlinked from the root, the block and the parent module, then deleted.
            this.Tool.iRelMemory.Remove(iLstMemoryOld, OpcodeSequenceFromBefore);
            this.Tool.iRelMemory.Remove(iLstMemoryOld, iObjParentModule);
            this.BaseTool.Delete(iLstMemoryOld);

            // New memory is linked at the same three places the old memory was removed from.
            this.Tool.iRelMemory.Add(iLstMemoryNew);
            this.Tool.iRelMemory.Add(iLstMemoryNew, OpcodeSequenceFromBefore);
            this.Tool.iRelMemory.Add(iLstMemoryNew, iObjParentModule);

            // iObjNewOpcodeSequenceOccurrence is not returned; the result is the occurrence passed
            // in.
            newOccurrences.Add(iObjectOccurrence);

            return newOccurrences;
        }

        /// <summary>
        /// Does nothing unless performDelete is true, and returns Success in every case.
        /// </summary>
        public IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent, bool performDelete)
        {
            // Inverse occurrence relation: the children of an occurrence are its parents.
            var iRelOccurrence = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_OccurrenceInverse", this.Tool.Handle, this.Tool.Flags);
            // Used to re-add moveable occurrences at a new position.
            var iRelOccurrenceCorrect = this.Tool.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall", this.Tool.Handle, this.Tool.Flags);

            var iDatMove = this.Tool.Access.DataAspect.GetDataAccessor<bool>("IsMoveable");

            // Sources is a copy of eN, so eN is enumerated only once.
            List<IObjectBase> Sources = eN.ToList();
            for (int i = 0; i < Sources.Count; i++)
            {
                var iObjectOccurrence = Sources[i];

                //we only can remove the occurrence by deleting it
                //ignoring case like setting it's status to NotReachable
                if (performDelete)
                {
                    // The occurrence's block and opcode sequence border, either of which may be
                    // null.
                    var iOpcodeModification = this.Tool.iRelOpcodeModification.Children(iObjectOccurrence).FirstOrDefault();
                    var iOpcodeModificationBorder = this.Tool.iRelOpcodeSequence.Children(iObjectOccurrence).FirstOrDefault();

                    List<IObjectBase> iSegment = new List<IObjectBase>();
                    List<IObjectBase> iMemory = new List<IObjectBase>();
                    if (iOpcodeModification != null)
                    {
                        iSegment.AddRange(this.Tool.iRelSegment.Children(iOpcodeModification));
                        iMemory.AddRange(this.Tool.iRelMemory.Children(iOpcodeModification));
                    }

                    // Only the first parent is unlinked.
                    var iParent = iRelOccurrence.Children(iObjectOccurrence).FirstOrDefault();

                    // An occurrence without a parent is still flagged as deleted below.
                    if (iParent != null)
                        this.Tool.iRelOccurrence.Remove(iObjectOccurrence, iParent);


                    // When the block has no segment or memory, only the occurrence and its block
                    // objects are flagged, and the next occurrence in eN is handled.
                    if (!iSegment.Any() && !iMemory.Any())
                    {
                        if (iOpcodeModification != null)
                            this.Tool.iDatIsDeleted.SetValue(iOpcodeModification, true);
                        if (iOpcodeModificationBorder != null)
                            this.Tool.iDatIsDeleted.SetValue(iOpcodeModificationBorder, true);

                        this.Tool.iDatIsDeleted.SetValue(iObjectOccurrence, true);

                        continue;
                    }

                    // Siblings that share this occurrence's block, evaluated lazily after the
                    // occurrence has been unlinked from the parent.
                    var iLstInList = this.Tool.iRelOccurrence.Children(iParent).Where(o => this.Tool.iRelOpcodeModification.Children(o).FirstOrDefault() == iOpcodeModification);

                    // Each IsMoveable call on a sibling decides which list it lands in.
                    var iMoveableList = iLstInList.Where(o => iDatMove.GetValue(o)).ToList();
                    var iNonMoveableList = iLstInList.Where(o => !iDatMove.GetValue(o)).ToList();

                    // Ordered snapshot of the parent's children, taken before moveable siblings
                    // are removed, so indexes below are their original positions.
                    var iLstInListList = this.Tool.iRelOccurrence.Children(iParent).ToList();

                    // Everything under the block is flagged deleted; unlike the path above, the
                    // border is not flagged here.
                    for (int j = 0; j < iSegment.Count; j++)
                        this.Tool.iDatIsDeleted.SetValue(iSegment[j], true);
                    for (int j = 0; j < iMemory.Count; j++)
                        this.Tool.iDatIsDeleted.SetValue(iMemory[j], true);

                    if (iOpcodeModification != null)
                        this.Tool.iDatIsDeleted.SetValue(iOpcodeModification, true);

                    // All moveable siblings leave the parent, even when none of them is re-added.
                    for (int j = 0; j < iMoveableList.Count; j++)
                        this.Tool.iRelOccurrence.Remove(iMoveableList[j], iParent);

                    // Re-adding happens only when the group mixes moveable and non-moveable
                    // siblings.
                    if (iMoveableList.Any() && iNonMoveableList.Any())
                    {
                        for (int j = 0; j < iMoveableList.Count; j++)
                        {
                            var iObjMoveable = iMoveableList[j];

                            IObjectBase iNext = null;
                            // For a snapshot [M1, N1, M2], M1 is re-added before N1 and M2 at the
                            // end.
                            int index = iLstInListList.IndexOf(iObjMoveable);
                            // The search starts at the occurrence itself, which is moveable, so it
                            // finds the next occurrence whose IsMoveable is false. iNext stays null
                            // when there is none, and the occurrence is then added at the end.
                            for (int k = index; k < iLstInListList.Count; k++)
                            {
                                if (!iDatMove.GetValue(iLstInListList[k]))
                                {
                                    iNext = iLstInListList[k];
                                    break;
                                }
                            }

                            // Re-added through the correction relation before the chosen
                            // non-moveable occurrence.
                            iRelOccurrenceCorrect.Add(iObjMoveable, iParent, iNext);

                            // The moveable occurrence is flagged deleted right after it is
                            // re-added.
                            this.Tool.iDatIsDeleted.SetValue(iObjMoveable, true);
                        }
                    }
                    
                    // The removed occurrence is flagged last, after its block and siblings are
                    // handled.
                    this.Tool.iDatIsDeleted.SetValue(iObjectOccurrence, true);
                }
            }

            // Per-item outcomes are not reported; Success is returned unconditionally.
            return TorneTec.Hbc.Data.Helpers.Misc.Result.Success;
        }

        /// <summary>
        /// Fixed identifier string for this adder.
        /// </summary>
        public override string ToString()
        {
            return "torneTec_EIF_Datahandler_OccurrenceAdder";
        }
    }
}
