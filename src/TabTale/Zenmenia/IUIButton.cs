/*
 * The pointer events and settings that every UI button provides.
 */
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public interface IUIButton : IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
	{
		ButtonLayerType type { get; set; }
		bool useAnimation { get; set; }
		bool allowTouch { get; set; }
	}
}
