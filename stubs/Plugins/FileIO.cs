// Stand-in for the ie.FileIO plug-in namespace (StoreItem.cs has `using ie.FileIO;` but uses nothing from it), written for this build.
namespace ie.FileIO
{
	// A namespace needs a type to exist.
	public static class FileIONamespace { }
}
