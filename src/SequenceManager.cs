/*
 * Loads three XML tables and answers, by level id and asset name, which scene a returning player
 * goes to, whether a named asset under a given parent should appear, and which camera pan belongs
 * to a level. The tables are static, so Init must run before any query; apart from the comeback
 * lookup, the queries read the lists without a null check. Showing or hiding an asset is decided
 * by comparing the entry's ShowAssetAtLevel with the current level, then switching on the entry's
 * asset type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TALLANOR;

public class SequenceManager : MonoBehaviour {
	public static SequenceManager inst;//Singleton

	private static List<ComebackSequenceData> comebackDatas;
	private static List<DisplayAssetSequenceData> displayAssetSequenceDatas;
	private static List<PanCameraSequenceData> panCameraSequenceDatas;

	void Awake() {
		inst = this;
	}

	/// <summary>
	/// Each table is read from an app file and deserialized into a list; calling again replaces all
	/// three lists.
	/// </summary>
	public static void Init () {
		string comebackXml = FileManager.LoadAppFile("ComebackSequenceData.xml");
		string displayAssetXml = FileManager.LoadAppFile("DisplayAssetSequenceData.xml");
		string panCameraXml = FileManager.LoadAppFile("PanCameraSequenceData.xml");
		comebackDatas = XML.DeserializeObject<List<ComebackSequenceData>>(comebackXml);
		displayAssetSequenceDatas = XML.DeserializeObject<List<DisplayAssetSequenceData>>(displayAssetXml);
		panCameraSequenceDatas = XML.DeserializeObject<List<PanCameraSequenceData>>(panCameraXml);
	}

	/// <summary>
	/// The first entry with this level id wins; without a match, or before Init, the result is
	/// None.
	/// </summary>
	public static ComebackSequenceTo GetSceneToLoadWhenComeback (int currentUnlockLevelId) {
		if (comebackDatas != null && comebackDatas.Exists(x => x.LevelID == currentUnlockLevelId)) {
			return comebackDatas.FirstOrDefault(x => x.LevelID == currentUnlockLevelId).GotoSequence;
		}
		return ComebackSequenceTo.None;
	}

	public static bool IsAssetShouldPlayFromSequenceEvent (Transform prefab, string from, int currentLevelId) {
		string prefabname = prefab.name;
		// True while the show level is at or above the current level: with ShowAssetAtLevel 5,
		// levels 3 and 5 give true and level 6 gives false. No matching entry gives false.
		if (displayAssetSequenceDatas.Exists(d => d.AssetParentName == from && d.AssetName == prefabname)) {
			DisplayAssetSequenceData data = displayAssetSequenceDatas.FirstOrDefault(d => d.AssetParentName == from && d.AssetName == prefabname);
			if (data != null) {
				if (data.ShowAssetAtLevel < currentLevelId)
					return false;
				return true;
			}
		}
		return false;
	}

	public static bool IsAssetShouldDisplay (Transform prefab, string from, int currentLevelId) {
		string prefabname = prefab.name;
		// Only an exact level match counts here, so ShowAssetAtLevel 5 gives true only at level 5.
		if (displayAssetSequenceDatas.Exists(d => d.AssetParentName == from && d.AssetName == prefabname)) {
			DisplayAssetSequenceData data = displayAssetSequenceDatas.FirstOrDefault(d => d.AssetParentName == from && d.AssetName == prefabname);
			if (data != null) {
				if (data.ShowAssetAtLevel == currentLevelId)
					return true;
				return false;
			}
		}
		return false;
	}

	public static void SetDisplayForAsset (Transform prefab, string from, int currentLevelId) {
		string prefabname = prefab.name;
		DisplayAssetSequenceData data = displayAssetSequenceDatas.FirstOrDefault(d => d.AssetParentName == from && d.AssetName == prefabname);
		if (data == null)
			return;
		setDisplayAsset(data, prefab, currentLevelId);
	}

	public static void ForceHideAsset (Transform prefab, string from, int currentLevelId) {
		string prefabname = prefab.name;
		// Hides the first matching asset without looking at the level.
		DisplayAssetSequenceData data = displayAssetSequenceDatas.FirstOrDefault(d => d.AssetParentName == from && d.AssetName == prefabname);
		if (data == null)
			return;
		displayAsset(data, prefab, false);
	}

	public static void SetDisplayForAssets (Transform[] prefablist, string from, int currentLevelId) {
		// Entries are filtered by parent once, then each prefab is matched by name; prefabs
		// without an entry are left untouched.
		List<DisplayAssetSequenceData> parentDatas = displayAssetSequenceDatas.Where(d => d.AssetParentName == from).ToList();
		foreach (Transform prefab in prefablist) {
			string prefabname = prefab.name;
			DisplayAssetSequenceData data = parentDatas.FirstOrDefault(d => d.AssetName == prefabname);
			if (data == null)
				continue;
			setDisplayAsset(data, prefab, currentLevelId);
		}
	}

	public static PanCameraSequenceData GetCameraSequence (int levelId) {
		// Returns null when no entry pans the camera at this level.
		return panCameraSequenceDatas.FirstOrDefault(p => p.LevelIdToPanCamera == levelId);
	}

	private static bool setDisplayAsset (DisplayAssetSequenceData assetDisplayData, Transform prefab, int currentLevelId) {
		// At the show level the asset is shown and true is returned; before it (ShowAssetAtLevel
		// 5, level 3) it is hidden; after it (level 8) it is left as it is and false is returned.
		if (assetDisplayData.ShowAssetAtLevel == currentLevelId) {
			displayAsset(assetDisplayData, prefab, true);
			return true;
		}
		if (assetDisplayData.ShowAssetAtLevel > currentLevelId) {
			displayAsset(assetDisplayData, prefab, false);
		}
		return false;
	}

	private static void displayAsset (DisplayAssetSequenceData assetDisplayData, Transform prefab, bool isShow) {
		switch (assetDisplayData.TypeOfAsset) {
			case DisplayAssetSequenceData.AssetType.Button:
			case DisplayAssetSequenceData.AssetType.CloseButton:
				Button2D button = prefab.GetComponent<Button2D>();
				if (isShow) {
					button.EnableButton(true);
					button.Initialize();
				} else {
					button.EnableButton(false);
				}
				break;
			case DisplayAssetSequenceData.AssetType.HeartBarPanel:
				// Both heart bar types expect a child named "Anim" with an Animation holding
				// "BARtop-In"; the panel type toggles the whole prefab, the bar type only that
				// child.
				Transform panelAnim = prefab.FindChild("Anim");
				if (isShow) {
					prefab.gameObject.SetActive(true);
					panelAnim.animation.Play("BARtop-In");
				} else {
					prefab.gameObject.SetActive(false);
				}
				break;
			case DisplayAssetSequenceData.AssetType.FacebookBar:
				FriendPanel friendPanel = prefab.GetComponent<FriendPanel>();
				// Only showing does anything for this type; a hide request leaves it unchanged, as
				// with any asset type not listed in this switch.
				if (isShow) {
					friendPanel.StartBase();
					friendPanel.Initialize();
				}
				break;
			case DisplayAssetSequenceData.AssetType.HeartBar:
				Transform barAnim = prefab.FindChild("Anim");
				if (isShow) {
					barAnim.gameObject.SetActive(true);
					barAnim.animation.Play("BARtop-In");
				} else {
					barAnim.gameObject.SetActive(false);
				}
				break;
			case DisplayAssetSequenceData.AssetType.GUI:
				if (isShow) {
					prefab.gameObject.SetActive(true);
				} else {
					prefab.gameObject.SetActive(false);
				}
				break;
			case DisplayAssetSequenceData.AssetType.QuiteButtonInPause:
				Button2D quitButton = prefab.GetComponent<Button2D>();
				if (isShow) {
					quitButton.EnableButton(true);
					quitButton.SetShow(true, 0.1f);
				} else {
					quitButton.SetShow(false, 0f);
					quitButton.EnableButton(false);
				}
				break;
			case DisplayAssetSequenceData.AssetType.StickButton:
				if (isShow) {
					prefab.collider2D.enabled = true;
				} else {
					prefab.collider2D.enabled = false;
				}
				break;
		}
	}
}
