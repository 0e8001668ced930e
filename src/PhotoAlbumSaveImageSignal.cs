using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

/// <summary>
/// 保存图片方法
/// </summary>
public class PhotoAlbumSaveImageSignal : Signal<string>
{
    
}
