// Stand-in for ReactiveUI.Fody's weaver (not served by any registry here). For each auto-property
// marked [Reactive] on a class that is a ReactiveUI IReactiveObject (a ReactiveObject), the setter
// is rewritten to
//     this.RaiseAndSetIfChanged(ref <backing field>, value, "<property name>");
// so that setting the property raises PropertyChanging/PropertyChanged when the value changes.
// Properties with no setter or with a setter of their own (no compiler backing field) are left as
// they are, and so are [Reactive] properties on a class that is no IReactiveObject (the weaver only
// weaves ReactiveObjects).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        const string ReactiveObjectInterfaceName = "ReactiveUI.IReactiveObject";

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
        }

        public override bool ShouldCleanReference => false;

        public override void Execute()
        {
            var extensions = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions");
            var raiseAndSetIfChanged = ModuleDefinition.ImportReference(extensions.Methods.Single(m =>
                m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4 && m.GenericParameters.Count == 2));

            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass))
            {
                var properties = type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttributeName)).ToList();
                if (properties.Count == 0)
                    continue;

                if (!IsReactiveObject(type))
                    continue;

                foreach (var property in properties)
                {
                    var backingField = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                    if (property.SetMethod == null || backingField == null)
                    {
                        WriteDebug($"{type.FullName}.{property.Name}: no auto-property setter, left as it is.");
                        continue;
                    }

                    RewriteSetter(type, property, backingField, raiseAndSetIfChanged);
                }
            }
        }

        void RewriteSetter(TypeDefinition type, PropertyDefinition property, FieldDefinition backingField, MethodReference raiseAndSetIfChanged)
        {
            // For a generic class the calls go through its own instantiation (Foo<T> within Foo<T>).
            TypeReference declaringType = type;
            FieldReference field = backingField;
            if (type.HasGenericParameters)
            {
                var instance = type.MakeGenericInstanceType(type.GenericParameters.ToArray());
                declaringType = instance;
                field = new FieldReference(backingField.Name, backingField.FieldType, instance);
            }

            var call = new GenericInstanceMethod(raiseAndSetIfChanged);
            call.GenericArguments.Add(declaringType);
            call.GenericArguments.Add(property.PropertyType);

            var body = property.SetMethod.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, field);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, call);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
            body.OptimizeMacros();
        }

        static bool IsReactiveObject(TypeDefinition type)
        {
            for (var current = type; current != null; current = current.BaseType?.Resolve())
            {
                if (current.Interfaces.Any(i => i.InterfaceType.FullName == ReactiveObjectInterfaceName))
                    return true;
            }
            return false;
        }
    }
}
