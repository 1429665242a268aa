/*
 * An item's state; Update takes a time value and the item, while press and drag input arrive with
 * the item too.
 */
namespace Assets.Scripts.Model
{
	public interface IItemState
	{
		bool IsRespawn { get; }
		bool IsBusy { get; }
		bool IsFallPause { get; }
		float FallPauseTime { get; }

		void Update(float time, ItemController item);

		void OnPressed(bool pressed, ItemController item);
		void OnDrag(ItemController item);
	}
}
