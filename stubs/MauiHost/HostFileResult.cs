// Stands in for the platform half of MAUI's FileResult: on a device each platform opens a picked
// file and tells its content type; the plain net10.0 build has no such half and throws. Here a FileResult of a local path is
// made whose PlatformOpenReadAsync (internal to Essentials, so the type is built at run time with
// the runtime's IgnoresAccessChecksTo) opens that path.
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Maui.Storage;

namespace MauiHost
{
    static class HostFileResult
    {
        static readonly Type Type = Build();

        /// <summary>The content type is given from the file's extension, as the platform would.</summary>
        public static FileResult Create(string path) => (FileResult)Activator.CreateInstance(Type, path,
            new FileExtensionContentTypeProvider().TryGetContentType(path, out var type) ? type : "application/octet-stream")!;

        static Type Build()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("HostFiles"), AssemblyBuilderAccess.Run);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)])!,
                [typeof(FileBase).Assembly.GetName().Name!]));
            var type = assembly.DefineDynamicModule("HostFiles")
                .DefineType("HostFileResult", TypeAttributes.Public | TypeAttributes.Sealed, typeof(FileResult));

            var ctor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string), typeof(string)]);
            var il = ctor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor([typeof(string), typeof(string)])!);
            il.Emit(OpCodes.Ret);

            // PlatformOpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath))
            var platformOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
            var open = type.DefineMethod(platformOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig,
                typeof(Task<Stream>), Type.EmptyTypes);
            il = open.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath))!.GetMethod!);
            il.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead), [typeof(string)])!);
            il.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(typeof(Stream)));
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(open, platformOpen);
            return type.CreateType();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Read by the runtime by name: a dynamic assembly carrying it may use the named assembly's internals.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    sealed class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute
    {
        public string AssemblyName { get; } = assemblyName;
    }
}
