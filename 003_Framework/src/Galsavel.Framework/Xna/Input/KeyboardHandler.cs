namespace Galsavel.Framework.Xna.Input
{
    public struct KeyboardRegistration
    {
        public KeyboardEvent Event;
        public KeyboardCallback Callback;

        public KeyboardRegistration(KeyboardEvent kbevent, KeyboardCallback callback)
        {
            this.Event = kbevent;
            this.Callback = callback;
        }
    }
}
