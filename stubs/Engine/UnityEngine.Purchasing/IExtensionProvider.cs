// Stand-in for Unity IAP's UnityEngine.Purchasing.IExtensionProvider: the store-specific extensions.
namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
		/// <summary>The extension of type T, or null when the store has none of that type.</summary>
		T GetExtension<T>();
	}
}
