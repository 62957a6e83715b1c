/*
 * Contract with two calls: load a path into an atlas page, and unload a texture object.
 */
namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}
}
