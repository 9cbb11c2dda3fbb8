/*
 * Pairs an AssuredMessageDelegate callback, fixed at construction, with a float timeout that
 * callers may read and change. The class itself never invokes the callback and never acts on the
 * timeout.
 */
using GarroTix.Core;


namespace EvteLio.SpaceHulk.Multiplayer
{
    public class AssuredMessage
    {
        private float timeOut;
        private AssuredMessageDelegate callback;

        public AssuredMessage(AssuredMessageDelegate callback)
        {
            this.callback = callback;
        }

        public float TimeOut
        {
            get
            {
                return timeOut;
            }
            set
            {
                timeOut = value;
            }
        }

        public AssuredMessageDelegate Callback
        {
            get
            {
                return callback;
            }
        }
    }
}
