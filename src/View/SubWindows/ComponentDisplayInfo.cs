using System.Collections.Generic;

namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// The panels of one StyleWindow: which channel ID each panel shows.
    /// </summary>
    public class ComponentDisplayInfo
    {
        public int StyleWindowID { get; set; }
        public List<DisplayComponentInfo> SubWindowComponentsList { get; set; } = new List<DisplayComponentInfo>();
    }
}
