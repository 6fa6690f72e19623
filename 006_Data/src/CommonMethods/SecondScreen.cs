/*
 * Stores one screen's device name, pixel size, on-screen position and a file path.
 */
namespace Data.CommonMethods
{
    public class SecondScreen
    {
        public virtual int Id { get; set; }
        public virtual string DeviceName { get; set; }
        public virtual int Height { get; set; }
        public virtual int Width { get; set; }
        public virtual int LocationX { get; set; }
        public virtual int LocationY { get; set; }
        public virtual string FilePath { get; set; }
    }
}
