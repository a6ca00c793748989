/*
 * Checks two reusable parts of the game in a booted session. The first is a canvas popup that
 * blocks input while it is shown and is handed back again after closing. The second is a pooled
 * wall whose visual changes are undone when the pool takes it back.
 */
using PathologicalGames;
using UnityEngine;
using Xunit;

public class PopupAndPoolTests
{
	[Fact]
	public void ShownCanvasPopupBlocksInputUntilClosedAndIsReused()
	{
		using (TestGame.Boot())
		{
			BasePopup_uGUI popup = PopupManager_uGUI.inst.SpawnPopup("InventoryFullPopup");
			Host.Step();
			Assert.True(PopupManager_uGUI.inst.IsBlockingPopupActive());

			popup.Deactivate();
			Host.Step();
			Assert.False(PopupManager_uGUI.inst.IsBlockingPopupActive());
			// Spawning the same name again must return the closed instance rather than a new one,
			// and an unknown name gives null.
			Assert.Same(popup, PopupManager_uGUI.inst.SpawnPopup("InventoryFullPopup"));
			Assert.Null(PopupManager_uGUI.inst.SpawnPopup("NoSuchPopup"));
		}
	}

	[Fact]
	public void PooledWallIsResetWhenDespawned()
	{
		using (TestGame.Boot())
		{
			GameObject prefab = Host.Prefab("Wall", typeof(WallBehaviour));
			prefab.transform.Find("Anim").gameObject.AddComponent<Animator>();
			prefab.transform.Find("Anim/Sprite").gameObject.AddComponent<SpriteRenderer>();
			SpawnPool pool = PoolManager.Pools["WallPool"];

			Transform wall = pool.Spawn(prefab.transform, Vector3.zero, Quaternion.identity);
			Host.Step();
			SpriteRenderer sprite = wall.GetComponentInChildren<SpriteRenderer>();
			sprite.color = Color.clear;
			sprite.gameObject.SetActive(false);
			wall.GetComponentInChildren<Animator>().transform.localScale = Vector3.one;

			pool.Despawn(wall);

			// Each expected value was changed above, so these asserts pass only if despawning
			// restores them: an opaque white colour, the sprite active again, and the animator's
			// object at a 2.5 x 2.5 scale.
			Assert.Equal(new Color(1, 1, 1, 1), sprite.color);
			Assert.True(sprite.gameObject.activeSelf);
			Assert.Equal(new Vector3(2.5f, 2.5f, 1), wall.GetComponentInChildren<Animator>(true).transform.localScale);
		}
	}
}
