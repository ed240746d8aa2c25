// Stand-ins for Unity's UI package (UnityEngine.UI), EventSystems and SceneManagement: the
// components hold their values. A horizontal ScrollRect lays its content's children out side by
// side (with padding at both ends) and moves the content with its normalized position, so items pass
// the centre of the view as it scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable { }

	public class Scrollbar : Selectable
	{
		public float value;
	}

	public abstract class LayoutGroup : MonoBehaviour { }

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public float padding;
		public Vector2 velocity;
		Vector2 position;

		public Vector2 normalizedPosition
		{
			get { return position; }
			set { position = value; LateUpdate(); }
		}

		public float horizontalNormalizedPosition
		{
			get { return position.x; }
			set { normalizedPosition = new Vector2(value, position.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return position.y; }
			set { normalizedPosition = new Vector2(position.x, value); }
		}

		void LateUpdate()
		{
			if (!horizontal || vertical || content == null) return;
			float x = padding;
			foreach (Transform child in content)
			{
				if (!child.gameObject.activeSelf) continue;
				float w = child is RectTransform r ? r.sizeDelta.x : 0f;
				child.localPosition = new Vector3(x + 0.5f * w, 0f, 0f);
				x += w;
			}
			float view = ((RectTransform)transform).sizeDelta.x;
			float contentWidth = x + padding;
			content.localPosition = new Vector3(-0.5f * view - position.x * Mathf.Max(0f, contentWidth - view), 0f, 0f);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class PointerEventData
	{
		public Vector2 position { get; set; }
		public int pointerId { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
