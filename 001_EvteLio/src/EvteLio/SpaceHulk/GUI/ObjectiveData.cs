namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// One mission objective of the objectives list: its number as written in the list, its text
    /// and whether it is completed.
    /// </summary>
    public class ObjectiveData
    {
        public int Number;
        public string Text;
        public bool Completed;
    }
}
