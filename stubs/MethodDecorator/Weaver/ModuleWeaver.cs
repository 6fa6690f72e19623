// Stand-in for MethodDecorator.Fody's weaver, which no registry serves here. For every method that
// carries an attribute implementing MethodDecorator.Fody.Interfaces.IMethodDecorator it weaves, at
// the start of the body: a new instance of that attribute (with the constructor arguments written
// on the method), a call to Init(instance, method, arguments) and a call to OnEntry(). An async
// method is woven in its starting stub, so OnEntry runs before the first await.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    const string DecoratorInterface = "MethodDecorator.Fody.Interfaces.IMethodDecorator";

    public override void Execute()
    {
        foreach (var type in ModuleDefinition.GetTypes().ToList())
            foreach (var method in type.Methods.Where(m => m.HasBody))
                foreach (var attribute in method.CustomAttributes.Where(IsDecorator).Reverse().ToList())
                    Weave(method, attribute);
    }

    public override IEnumerable<string> GetAssembliesForScanning() => new[] { "netstandard", "mscorlib", "System.Runtime" };

    public override bool ShouldCleanReference => false;

    static bool IsDecorator(CustomAttribute attribute)
    {
        for (var type = attribute.AttributeType.Resolve(); type != null; type = type.BaseType?.Resolve())
            if (type.Interfaces.Any(i => i.InterfaceType.FullName == DecoratorInterface))
                return true;
        return false;
    }

    static MethodDefinition Find(TypeDefinition type, string name, int parameters)
    {
        for (; type != null; type = type.BaseType?.Resolve())
        {
            var found = type.Methods.FirstOrDefault(m => m.Name == name && m.Parameters.Count == parameters
                && (parameters == 0 || m.Parameters[0].ParameterType.FullName == "System.Object"));
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Only Init and OnEntry are woven in this stub; unlike MethodDecorator.Fody, no try block is
    /// added, so the decorator's OnExit and OnException are never called.
    /// </summary>
    void Weave(MethodDefinition method, CustomAttribute attribute)
    {
        var attributeType = attribute.AttributeType.Resolve();
        var init = ModuleDefinition.ImportReference(Find(attributeType, "Init", 3));
        var onEntry = ModuleDefinition.ImportReference(Find(attributeType, "OnEntry", 0));
        var getMethod = ModuleDefinition.ImportReference(FindTypeDefinition("System.Reflection.MethodBase").Methods
            .First(m => m.Name == "GetMethodFromHandle" && m.Parameters.Count == 2));
        var objectType = ModuleDefinition.TypeSystem.Object;

        var decorator = new VariableDefinition(attribute.AttributeType);
        method.Body.Variables.Add(decorator);
        method.Body.InitLocals = true;

        var il = new List<Instruction>();
        foreach (var argument in attribute.ConstructorArguments)
            il.Add(Constant(argument));
        il.Add(Instruction.Create(OpCodes.Newobj, ModuleDefinition.ImportReference(attribute.Constructor)));
        il.Add(Instruction.Create(OpCodes.Stloc, decorator));
        il.Add(Instruction.Create(OpCodes.Ldloc, decorator));
        il.Add(method.IsStatic ? Instruction.Create(OpCodes.Ldnull) : Instruction.Create(OpCodes.Ldarg_0));
        il.Add(Instruction.Create(OpCodes.Ldtoken, method));
        il.Add(Instruction.Create(OpCodes.Ldtoken, method.DeclaringType));
        il.Add(Instruction.Create(OpCodes.Call, getMethod));
        il.Add(Instruction.Create(OpCodes.Ldc_I4, method.Parameters.Count));
        il.Add(Instruction.Create(OpCodes.Newarr, objectType));
        foreach (var parameter in method.Parameters)
        {
            il.Add(Instruction.Create(OpCodes.Dup));
            il.Add(Instruction.Create(OpCodes.Ldc_I4, parameter.Index));
            il.Add(Instruction.Create(OpCodes.Ldarg, parameter));
            if (parameter.ParameterType.IsValueType || parameter.ParameterType.IsGenericParameter)
                il.Add(Instruction.Create(OpCodes.Box, parameter.ParameterType));
            il.Add(Instruction.Create(OpCodes.Stelem_Ref));
        }
        il.Add(Instruction.Create(OpCodes.Callvirt, init));
        il.Add(Instruction.Create(OpCodes.Ldloc, decorator));
        il.Add(Instruction.Create(OpCodes.Callvirt, onEntry));

        var processor = method.Body.GetILProcessor();
        var first = method.Body.Instructions[0];
        foreach (var instruction in il)
            processor.InsertBefore(first, instruction);
    }

    Instruction Constant(CustomAttributeArgument argument)
    {
        switch (argument.Value)
        {
            case string text: return Instruction.Create(OpCodes.Ldstr, text);
            case bool flag: return Instruction.Create(flag ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
            case null: return Instruction.Create(OpCodes.Ldnull);
            default: return Instruction.Create(OpCodes.Ldc_I4, System.Convert.ToInt32(argument.Value));
        }
    }
}
