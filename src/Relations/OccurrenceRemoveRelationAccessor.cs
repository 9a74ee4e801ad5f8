/*
 * Handles removal for the relation key named in the attribute by handing the work to an
 * OccurrenceAdder. The constructor accepts one argument layout (container, bool, container),
 * stores Clone results of both containers and keeps the bool. Each Remove call builds an adder
 * from those stored containers and passes the bool as performDelete.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers;
using TorneTec.Hbc.Data.Management;

using torneTec.EIF.Tools;
using torneTec.EIF.Datahandler.OccurrenceParser.Functions;

namespace torneTec.EIF.Datahandler.OccurrenceParser.Relations
{
  [RelationAccessor("torneTec_EIF_Datahandler_OccurrenceParser_Remove")]
  public class OccurrenceRemoveRelationAccessor : DecoratorRelationAccessor
  {
    private Container Handle;
    private Container Flags;
    private bool performDelete;

    /// <summary>
    /// Only one layout is listed, so index 0 is the only match the constructor accepts.
    /// </summary>
    private Type[][] ArgumentSchema = new Type[][]
    {
      new Type[] {typeof(Container), typeof(bool), typeof(Container)}
    };


    public OccurrenceRemoveRelationAccessor(IList args)
    {
      // Any result other than 0 ends in NotSupportedException.
      int n = ArgumentParser.CheckArgumentSchema(args, ArgumentSchema);
      if (n == 0)
      {
        InitMembers((Container)args[0], (bool)args[1], (Container)args[2]);
      }
      else
        throw new NotSupportedException();
    }

    private void InitMembers(Container Handle, bool performDelete, Container Flags)
    {
      this.Handle = Handle.Clone();
      this.Flags = Flags.Clone();

      this.performDelete = performDelete;
    }

    public override IResult Remove(IEnumerable<IObjectBase> eN, IObjectBase parent)
    {
      // A new adder is created on every call, so no adder state carries over between calls.
      OccurrenceAdder OccurrenceAdderFunction = new OccurrenceAdder(Handle, Flags);
      return OccurrenceAdderFunction.Remove(eN, parent, performDelete);
    }
  }
}
