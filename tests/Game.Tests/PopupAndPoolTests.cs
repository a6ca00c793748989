using HutongGames.PlayMaker.Actions;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class PopupAndPoolTests
{
	[Fact]
	public void ShownCanvasPopupBlocksInputAndIsReused()
	{
		using (TestGame.Boot())
		{
			GameObject prefab = Host.Prefab("TestPopup", typeof(RectTransform), typeof(BasePopup_uGUI));
			PlayMakerFSM fsm = prefab.GetComponent<PlayMakerFSM>();
			fsm.FsmName = "PopupState";
			fsm.AddState("Hidden").AddState("Shown", new RegisterBlockingInput())
				.AddTransition("Hidden", "ActivatePopup", "Shown").SetStartState("Hidden");
			Start.PrefabTable.SetField(PopupManager_uGUI.inst, "popupPrefabs", new[] { (RectTransform)prefab.transform });

			BasePopup_uGUI popup = PopupManager_uGUI.inst.SpawnPopup("TestPopup");
			Host.Step();

			Assert.True(PopupManager_uGUI.inst.IsBlockingPopupActive());
			Assert.Same(popup, PopupManager_uGUI.inst.SpawnPopup("TestPopup"));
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
			sprite.color = Color.white;
			sprite.gameObject.SetActive(false);
			wall.GetComponentInChildren<Animator>().transform.localScale = Vector3.one;

			pool.Despawn(wall);

			Assert.Equal(new Color(0, 0, 0, 1), sprite.color);
			Assert.True(sprite.gameObject.activeSelf);
			Assert.Equal(new Vector3(2.5f, 2.5f, 1), wall.GetComponentInChildren<Animator>(true).transform.localScale);
		}
	}
}
