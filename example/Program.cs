// The host's part: an Access given the plug-in's assembly, a handle holding that Access and the
// opcode relation, a flags container; then the plug-in's jobs asked for by name.
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

var access = new Access(typeof(torneTec.EIF.Datahandler.OccurrenceParser.Generator.Generators).Assembly);
var data = access.DataAspect;
var opcodes = data.GetRelationAccessor("torneTec_EIF_Opcode");
var handle = new Container().Add("Access", access).Add("torneTec_EIF_Opcode", opcodes);
var flags = new Container();

var parser = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser", handle, flags);
var adder = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceAdder", handle, flags);
var updater = data.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater", handle, flags);
var remover = data.GetRelationAccessor("torneTec_EIF_Datahandler_OccurrenceParser_Remove", handle, true, flags);
foreach (object part in new object[] { parser, adder, updater, remover })
    Console.WriteLine(part.GetType().Name);

void Set<T>(IObjectBase obj, string name, T value) => data.GetDataAccessor<T>(name).SetValue(obj, value);
T Get<T>(IObjectBase obj, string name) => data.GetDataAccessor<T>(name).GetValue(obj);
string Hex(IEnumerable<IObjectBase> objects) => string.Join(", ", objects.Select(o => $"0x{Get<ulong>(o, "Address"):X}"));
IObjectBase Opcode(IObjectBase parent, ulong address, ulong size)
{
    var opcode = new ObjectBase();
    Set(opcode, "Address", address);
    Set(opcode, "Size", size);
    opcodes.Add(opcode, parent);
    return opcode;
}

// 1. Parse module M: op1 reads [0x2000, 0x2004), op2 writes [0x2010, 0x2012), op3 accesses no
// memory, op4 reads 0x2020 alone (its size is not valid).
var M = new ObjectBase();
opcodes.Add(M);
var op1 = Opcode(M, 0x100, 4);
Set(op1, "AddressMemRead", 0x2000UL); Set(op1, "SizeMemRead", 4UL); Set(op1, "AddressMemReadValid", true); Set(op1, "SizeMemReadValid", true);
var op2 = Opcode(M, 0x104, 2);
Set(op2, "AddressMemWrite", 0x2010UL); Set(op2, "SizeMemWrite", 2UL); Set(op2, "AddressMemWriteValid", true); Set(op2, "SizeMemWriteValid", true);
Opcode(M, 0x106, 2);
var op4 = Opcode(M, 0x108, 4);
Set(op4, "AddressMemRead", 0x2020UL); Set(op4, "SizeMemRead", 8UL); Set(op4, "AddressMemReadValid", true);

var occurrences = parser.GenerateMultiple(0, new List<IObjectBase> { M }).ToList();
Console.WriteLine($"1. parse [M]: occurrences at {Hex(occurrences)}");
Console.WriteLine($"   parse [M] limited to 0x2011: occurrences at {Hex(parser.GenerateMultiple(0, new List<IObjectBase> { M }, new List<ulong> { 0x2011 }))}");
var O1 = occurrences[0];

// 2. Add O1 with a new opcode sequence N under parent P after its occurrence E, whose sequence S
// holds op1 and op2.
var occurrenceRelation = data.GetRelationAccessor("torneTec_EIF_SWModule_Occurrence");
var modification = data.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode_Modification");
var segments = data.GetRelationAccessor("torneTec_EIF_Segment");
var memory = data.GetRelationAccessor("torneTec_EIF_Memory");
string Names(IEnumerable<IObjectBase> objects) => string.Join(", ", objects.Select(o => Get<string>(o, "Name")));
string Ranges(IEnumerable<IObjectBase> objects) => string.Join(", ", objects.Select(o => $"0x{Get<ulong>(o, "Address"):X}+{Get<ulong>(o, "Size")}"));
var P = new ObjectBase();
var E = new ObjectBase();
var S = new ObjectBase();
occurrenceRelation.Add(E, P);
opcodes.Add(S, E);
opcodes.Add(new List<IObjectBase> { op1, op2 }, S);
var N = new ObjectBase();
Opcode(N, 0x200, 8);
Set(E, "Name", "E");
Set(O1, "Name", "O1");

var added = adder.GenerateMultiple(1, O1, N, P, E, null);
var B = modification.Children(O1).FirstOrDefault();
Console.WriteLine($"2. add O1 under P after E: [{Names(added)}], OccErrorType {torneTec.EIF.Tools.Occurrence.OccurrenceParser.OccErrorType}");
Console.WriteLine($"   P holds {Names(occurrenceRelation.Children(P))}; E and O1 share the block: {modification.Children(E).Contains(B)}");
Console.WriteLine($"   block segment {Ranges(segments.Children(B))}, memory {Ranges(memory.Children(B))}");

// 3. Update O1 with one argument: its block's memory is regenerated at a new address.
var memoryBefore = Ranges(memory.Children(B));
var updated = updater.GenerateMultiple(1, O1, new List<object> { "argument" });
Console.WriteLine($"3. update O1: [{Names(updated)}]; block memory {memoryBefore} -> {Ranges(memory.Children(B))}; M holds memory {Ranges(memory.Children(M))}");

// 4. Remove O1 from P, deleting it.
var removed = remover.Remove(new List<IObjectBase> { O1 }, P);
string Deleted(IEnumerable<IObjectBase> objects) => string.Join(", ", objects.Select(o => Get<bool>(o, "IsDeleted")));
Console.WriteLine($"4. remove [O1] from P: {(removed.Succeeded ? "Success" : "failed")}; P holds {Names(occurrenceRelation.Children(P))}");
Console.WriteLine($"   IsDeleted of O1 {Deleted(new[] { O1 })}, block {Deleted(new[] { B })}, segment {Deleted(segments.Children(B))}, memory {Deleted(memory.Children(B))}");
