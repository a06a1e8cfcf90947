using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game process for each test: the engine is reset and every static of the game,
/// the SDK stand-ins and the host goes back to its initial value; then the example boots.
/// Each test saves into an empty folder of its own; keepSaves starts again on the last one.
/// </summary>
public static class World
{
	static string saves;

	public static Sparrow Boot(bool keepSaves = false)
	{
		Reset(keepSaves);
		GameHost.Start();
		return Sparrow.GetInstance();
	}

	public static void Reset(bool keepSaves = false)
	{
		EngineHost.Reset();
		if (!keepSaves)
		{
			// With keepSaves the last folder stays and is reused.
			if (saves != null)
				Directory.Delete(saves, true);
			saves = Directory.CreateTempSubdirectory("hot-pursuit-test-").FullName;
		}
		EngineHost.PersistentDataPath = saves;
		// Open generic types are dropped because their statics cannot be set.
		Type[] types = typeof(Sparrow).Assembly.GetTypes()
			.Concat(typeof(FuseAPI).Assembly.GetTypes().Where(t => t.Namespace != "UnityEngine"))
			.Concat(typeof(GameHost).Assembly.GetTypes())
			.Where(t => !t.ContainsGenericParameters).ToArray();
		// Clearing comes first so the initializers below start from default values; const and
		// readonly fields are left untouched.
		foreach (Type type in types)
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		foreach (Type type in types.Where(t => t.TypeInitializer != null))
		{
			// The runtime runs a type initializer only once, so it is called directly here;
			// skipping visibility checks lets the private static constructor be reached.
			DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)rerun.CreateDelegate(typeof(Action)))();
		}
	}

	/// <summary>
	/// Runs typed commands as the example reads them.
	/// </summary>
	public static void Play(params string[] commands)
	{
		foreach (string command in commands)
			GameHost.Execute(command);
	}
}
