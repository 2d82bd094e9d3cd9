// Part of the Unity engine stand-in: stands in for what the missing scene and prefab files tell of a serialized
// field, whether it refers to a prefab (an asset) or to an object of the scene. Here the code tells it: a field
// whose value the code hands to Instantiate (itself, or its gameObject or transform; directly or through a
// parameter of a method that does) holds a prefab. Found by reading the methods' IL.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    /// <summary>
    /// Decides whether a field holds a prefab by scanning the IL of every method and constructor in
    /// the field's module. Read walks each method's instructions once with a simulated stack whose
    /// entries record which fields and parameters a value came from, and it carries that stack to
    /// branch targets. A value passed as the first argument of Instantiate, or to a parameter
    /// already found, adds its sources to the module's set. Holds rereads all methods until the set
    /// stops growing, and caches the set per module under a lock.
    /// </summary>
    internal static class PrefabFields
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                                         | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly OpCode[] OneByte = new OpCode[256], TwoByte = new OpCode[256];

        // Per module, what reaches Instantiate: fields as (field token, -1), parameters as (method token, argument).
        private static readonly Dictionary<Module, HashSet<(int, int)>> Found = new Dictionary<Module, HashSet<(int, int)>>();

        static PrefabFields()
        {
            foreach (FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var op = (OpCode)f.GetValue(null);
                if (op.Size == 1) OneByte[(byte)op.Value] = op;
                else TwoByte[(byte)op.Value] = op;
            }
        }

        /// <summary>True when the code instantiates the field's value: the field holds a prefab.</summary>
        internal static bool Holds(FieldInfo field)
        {
            lock (Found)
            {
                if (!Found.TryGetValue(field.Module, out HashSet<(int, int)> found))
                {
                    Found[field.Module] = found = new HashSet<(int, int)>();
                    var methods = new List<MethodBase>();
                    Type[] types;
                    try
                    {
                        types = field.Module.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                        if (t != null)
                        {
                            methods.AddRange(t.GetMethods(All));
                            methods.AddRange(t.GetConstructors(All));
                        }
                    // A parameter found to reach Instantiate makes its callers' arguments reach it: read again until none is new.
                    for (int count = -1; count != found.Count;)
                    {
                        count = found.Count;
                        foreach (MethodBase m in methods) Read(m, found);
                    }
                }
                return found.Contains((field.MetadataToken, -1));
            }
        }

        /// <summary>Follows the method's IL with a stack of what each value came from (fields, parameters).</summary>
        private static void Read(MethodBase method, HashSet<(int, int)> found)
        {
            MethodBody body = method.GetMethodBody();
            byte[] il = body?.GetILAsByteArray();
            if (il == null) return;
            Module module = method.Module;
            Type[] typeArgs = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
            Type[] methodArgs = method.IsGenericMethod ? method.GetGenericArguments() : null;
            var stack = new List<HashSet<(int, int)>>();
            var locals = new Dictionary<int, HashSet<(int, int)>>();
            // The stack at the targets of branches, and at the handlers' starts (the exception).
            var atTarget = new Dictionary<int, List<HashSet<(int, int)>>>();
            foreach (ExceptionHandlingClause c in body.ExceptionHandlingClauses)
            {
                if (c.Flags == ExceptionHandlingClauseOptions.Clause) atTarget[c.HandlerOffset] = new List<HashSet<(int, int)>> { null };
                if (c.Flags == ExceptionHandlingClauseOptions.Filter) atTarget[c.FilterOffset] = atTarget[c.HandlerOffset] = new List<HashSet<(int, int)>> { null };
            }
            bool jumped = false;
            for (int pos = 0; pos < il.Length;)
            {
                if (atTarget.TryGetValue(pos, out List<HashSet<(int, int)>> saved) && (jumped || stack.Count == 0)) stack = new List<HashSet<(int, int)>>(saved);
                else if (jumped) stack.Clear();
                OpCode op = il[pos] == 0xFE ? TwoByte[il[pos + 1]] : OneByte[il[pos]];
                pos += op.Size;
                int size = op.OperandType switch
                {
                    OperandType.InlineNone => 0,
                    OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
                    OperandType.InlineVar => 2,
                    OperandType.InlineI8 or OperandType.InlineR => 8,
                    OperandType.InlineSwitch => 4 + 4 * BitConverter.ToInt32(il, pos),
                    _ => 4,
                };
                int operand = size == 1 ? il[pos] : size == 2 ? BitConverter.ToUInt16(il, pos) : size >= 4 ? BitConverter.ToInt32(il, pos) : 0;
                int next = pos + size;
                jumped = op.FlowControl == FlowControl.Branch || op.FlowControl == FlowControl.Return || op.FlowControl == FlowControl.Throw;
                string name = op.Name;
                int index = name.Length > 6 && name[5] == '.' && char.IsDigit(name[6]) ? name[6] - '0' : operand;
                if (name.StartsWith("ldarg") && !name.StartsWith("ldarga"))
                {
                    stack.Add(new HashSet<(int, int)> { (method.MetadataToken, index) });
                }
                else if (name.StartsWith("ldloc") && !name.StartsWith("ldloca"))
                {
                    stack.Add(locals.TryGetValue(index, out HashSet<(int, int)> local) ? local : null);
                }
                else if (name.StartsWith("stloc"))
                {
                    HashSet<(int, int)> value = Pop(stack);
                    if (value != null)
                    {
                        if (!locals.ContainsKey(index)) locals[index] = new HashSet<(int, int)>();
                        locals[index].UnionWith(value);
                    }
                }
                else if (op == OpCodes.Ldfld || op == OpCodes.Ldsfld)
                {
                    if (op == OpCodes.Ldfld) Pop(stack);
                    FieldInfo f = Resolve(() => module.ResolveField(operand, typeArgs, methodArgs));
                    stack.Add(f != null && f.Module == module ? new HashSet<(int, int)> { (f.MetadataToken, -1) } : null);
                }
                else if (op == OpCodes.Dup)
                {
                    stack.Add(stack.Count > 0 ? stack[stack.Count - 1] : null);
                }
                else if (op == OpCodes.Castclass || op == OpCodes.Isinst)
                {
                    // The value stays what it was.
                }
                else if (op == OpCodes.Call || op == OpCodes.Callvirt || op == OpCodes.Newobj)
                {
                    MethodBase callee = Resolve(() => module.ResolveMethod(operand, typeArgs, methodArgs));
                    int count = callee == null ? stack.Count : callee.GetParameters().Length + (callee.IsStatic || op == OpCodes.Newobj ? 0 : 1);
                    var args = new HashSet<(int, int)>[count];
                    for (int i = count - 1; i >= 0; i--) args[i] = Pop(stack);
                    for (int i = 0; callee != null && i < count; i++)
                        if (args[i] != null && (i == 0 && callee.Name == "Instantiate" && op != OpCodes.Newobj
                                                || callee.Module == module && found.Contains((callee.MetadataToken, i))))
                            found.UnionWith(args[i]);
                    if (op == OpCodes.Newobj) stack.Add(null);
                    else if (callee is MethodInfo m && m.ReturnType != typeof(void))
                        stack.Add(count > 0 && (callee.Name == "get_gameObject" || callee.Name == "get_transform") ? args[0] : null);
                }
                else
                {
                    for (int i = Count(op.StackBehaviourPop); i > 0; i--) Pop(stack);
                    if (op.StackBehaviourPop == StackBehaviour.Varpop) stack.Clear();
                    for (int i = Count(op.StackBehaviourPush); i > 0; i--) stack.Add(null);
                }
                if (op.OperandType == OperandType.ShortInlineBrTarget) Save(atTarget, next + (sbyte)il[pos], op == OpCodes.Leave_S ? null : stack);
                if (op.OperandType == OperandType.InlineBrTarget) Save(atTarget, next + operand, op == OpCodes.Leave ? null : stack);
                if (op.OperandType == OperandType.InlineSwitch)
                    for (int i = 1; i <= operand; i++) Save(atTarget, next + BitConverter.ToInt32(il, pos + 4 * i), stack);
                pos = next;
            }
        }

        private static T Resolve<T>(Func<T> resolve) where T : class
        {
            try
            {
                return resolve();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static HashSet<(int, int)> Pop(List<HashSet<(int, int)>> stack)
        {
            if (stack.Count == 0) return null;
            HashSet<(int, int)> top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return top;
        }

        private static void Save(Dictionary<int, List<HashSet<(int, int)>>> atTarget, int target, List<HashSet<(int, int)>> stack)
        {
            if (!atTarget.ContainsKey(target)) atTarget[target] = stack == null ? new List<HashSet<(int, int)>>() : new List<HashSet<(int, int)>>(stack);
        }

        /// <summary>How many values a stack behaviour pops or pushes (Pop1_pop1: 2); the calls' Var ones are counted apart.</summary>
        private static int Count(StackBehaviour behaviour)
        {
            string name = behaviour.ToString();
            return name.EndsWith("0") || name.StartsWith("Var") ? 0 : name.Split('_').Length;
        }
    }
}
