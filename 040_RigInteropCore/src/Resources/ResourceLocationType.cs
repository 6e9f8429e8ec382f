/*
 * Two storage kinds, file system (0) and archive (1); every other name is an alias of one of
 * these.
 */
namespace Rig.Interop.Core.Resources;

public enum ResourceLocationType
{
	kLocationFileSystem,
	kLocationArchive,
	kLocationFile = kLocationFileSystem,
	File = kLocationFileSystem,
	Folder = kLocationFileSystem,
	UnpackedFolder = kLocationFileSystem,
	LooseFile = kLocationFileSystem,
	COMPACT = kLocationArchive,
	EmbeddedInStream = kLocationArchive
}
