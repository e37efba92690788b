/*
 * Two Facebook loaders: the canvas one names its remote implementation class by string, and the
 * Android one supplies an AndroidFacebook component from the component factory.
 */
using static FB;

namespace Facebook
{
    public class CanvasFacebookLoader : RemoteFacebookLoader
    {

        public CanvasFacebookLoader() : base() { }

        protected override string className { get { return "CanvasFacebook"; } }
                
    }

    public class AndroidFacebookLoader : CompiledFacebookLoader
    {
        public AndroidFacebookLoader() : base() {}

        protected override IFacebook fb { get { return FBComponentFactory.GetComponent<AndroidFacebook>(); } }
    }

}
