using System;

namespace BrisaFen.Editor.Prefabs {
	/// <summary>
	/// Indicates that an object should be hidden in the inspector, and instead have its data
	/// saved in the parent component. For instance, this allows data to saved for a MonoBehaviour
	/// even though MonoBehaviours cannot reference each other in a prefab.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
	public class SaveInParent : Attribute {}
}
