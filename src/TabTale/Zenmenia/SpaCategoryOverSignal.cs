using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class SpaCategoryOverSignal : Signal<AssetCategoryType>
    { }
}
