// The host's part: an Access given the plug-in's assembly, a handle holding that Access and the
// opcode relation, a flags container; then the plug-in's jobs asked for by name.
using System;
using TorneTec.Hbc.Data;

var access = new Access(typeof(torneTec.EIF.Datahandler.OccurrenceParser.Generator.Generators).Assembly);
var data = access.DataAspect;
var opcode = data.GetRelationAccessor("torneTec_EIF_Opcode");
var handle = new Container().Add("Access", access).Add("torneTec_EIF_Opcode", opcode);
var flags = new Container();

var parser = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser", handle, flags);
var adder = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceAdder", handle, flags);
var updater = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater", handle, flags);
var remover = data.GetRelationAccessor("torneTec_EIF_Datahandler_OccurrenceParser_Remove", handle, true, flags);
foreach (object part in new object[] { parser, adder, updater, remover })
    Console.WriteLine(part.GetType().Name);
