// Stand-in for the maker's library Telvonex.Vapix: the names of a camera's motion detection window parameters (Motion.M<n>.*).
namespace Telvonex.Vapix.Parameters
{
    public static class Motion
    {
        public static Group M(int index)
        {
            return new Group("Motion.M" + index);
        }

        public sealed class Group
        {
            private readonly string name;

            internal Group(string name)
            {
                this.name = name;
            }

            public string Name => name + ".Name";

            public string ObjectSize => name + ".ObjectSize";

            public string History => name + ".History";

            public string Sensitivity => name + ".Sensitivity";

            public string Left => name + ".Left";

            public string Right => name + ".Right";

            public string Top => name + ".Top";

            public string Bottom => name + ".Bottom";

            public string ImageSource => name + ".ImageSource";
        }
    }
}
