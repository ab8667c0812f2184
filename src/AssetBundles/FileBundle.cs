/*
 * A mutable value struct that groups a file's id, name, bytes and two byte counts.
 */
namespace AssetBundles {
    public struct FileBundle {
        public int id;
        public string filename;
        public byte[] filebytes;
        public int maxbytes;
        public int currentbyte;
    }
}
