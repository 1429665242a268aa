/*
 * Builds the level-selection map in code: eleven chapter panels stacked down the view, each with
 * chapter and story labels, locked and unlocked chapter art and a short vertical road. The first
 * ten chapters also get 25 level buttons each, laid out in a back-and-forth path joined by road
 * pieces. Start runs as a coroutine that builds one chapter per frame, then refreshes the scroll
 * bars and sets IsReady. Button clicks reach OnLevelClicked with the zero-based level index, and
 * LevelButtons and Chapters keep compact records for callers to update.
 */
using System.Collections;
using Assets.Scripts.Model;
using Assets.Scripts.Runtime;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Runtime
{
	///  Окно с меню: Выбора уровня
	public class MapMenuBinding : MonoBehaviour
	{
		/// <summary>
		/// Vertical gap from a chapter's origin to its first row of buttons.
		/// </summary>
		private const float chapterHeadSize = 180.0F;
		private const float rowSize = 90.0F;
		
		/// <summary>
		/// X of the left column; columns sit 135 units apart, so the three columns are at -150, -15
		/// and 120.
		/// </summary>
		private const float startX = -150.0F;

		public GameObject PanelListLevels;
		public GameObject RootListLevels;
		public Transform LevelButtonRoot;
		public GameObject LevelButtonPrefab;

		public UILabel LabelChapterPrefab;
		public GameObject[] ChapterLockedPrefabs;
		public GameObject[] ChapterUnlockedPrefabs;
		public UILabel LabelStoryPrefab;

		public GameObject RoadStraightPrefab;
		public GameObject RoadBendPrefab;
		
		public UIDraggableCamera MapScrollViewCamera;
		
		public GameObject ButtonBack;
		public GameObject ButtonPlayNow;
		
		// **************************
		// restore game dialog
		// **************************
		
		public GameObject PanelRestoreGame;
		public GameObject ButtonRestoreGameContinue;
		public GameObject ButtonRestoreGameRestart;
		public GameObject ButtonRestoreGameBack;
		public UILabel LabelRestoreGameInfo;

		/// <summary>
		/// Filled by Start and indexed by zero-based level: 250 entries, 25 for each of 10
		/// chapters.
		/// </summary>
		[HideInInspector]
		public Assets.Scripts.Model.LevelButtonDataCompresed[] LevelButtons;
		
		[HideInInspector]
		public ChapterDataCompressed[] Chapters;
		
		/// <summary>
		/// Set only after every chapter is built; callers should wait for it before using
		/// LevelButtons or Chapters.
		/// </summary>
		[HideInInspector]
		public bool IsReady;

		[HideInInspector] 
		public OnLevelClickedDelegate OnLevelClicked;
		
		/// <summary>
		/// Puts the localized Shop text before a group-separated count, so 12345 gives that text
		/// followed by ': 12,345#' under a culture that groups digits with commas.
		/// </summary>
		public string FormatCoins(int coins)
		{
			return string.Format("{0}: {1:#,0}#", MainModel.Instance.GetLocal("Shop"), coins);
		}
		
		IEnumerator Start()
		{
			LevelButtons = new Assets.Scripts.Model.LevelButtonDataCompresed[250];
			
			var panels = new UIPanel[11];
			Chapters = new ChapterDataCompressed[11];
			for (int chapter = 0; chapter < 11; chapter++) {
				var panel = new GameObject("Panel " + chapter);
				panel.AddComponent<UnityEngine.Rigidbody>().isKinematic = true;
				panel.layer = LevelButtonRoot.gameObject.layer;
				panel.transform.parent = LevelButtonRoot;
				panel.transform.localPosition = GetChapterPosition(chapter);
				panel.transform.localScale = UnityEngine.Vector3.one;
				panel.hideFlags = HideFlags.HideInHierarchy;
				
				panels[chapter] = panel.AddComponent<UIPanel>();
				var chapterPanel = panels[chapter];

				chapterPanel.depth = 6;
				
				var labelChapter = (UILabel) Instantiate(LabelChapterPrefab);
				labelChapter.transform.parent = chapterPanel.transform;
				labelChapter.transform.localScale = UnityEngine.Vector3.one;
				labelChapter.transform.localPosition = new UnityEngine.Vector3(35F, 10F, 0F);
				// The eleventh panel (chapter 10) has its chapter label hidden and gets no
				// buttons; only its art, story label and road are made.
				labelChapter.gameObject.SetActive(chapter < 10);
				
				var labelStory = (UILabel) Instantiate(LabelStoryPrefab);
				labelStory.transform.parent = chapterPanel.transform;
				labelStory.transform.localScale = UnityEngine.Vector3.one;
				labelStory.transform.localPosition = new UnityEngine.Vector3(35F, -70F, 0F);
				
				// Both prefab arrays need at least 11 entries, one per chapter; the locked and
				// unlocked art share one position.
				var locked = (GameObject) Instantiate(ChapterLockedPrefabs[chapter]);
				locked.transform.parent = chapterPanel.transform;
				locked.transform.localScale = UnityEngine.Vector3.one;
				locked.transform.localPosition = new UnityEngine.Vector3(-160F, -55F, 0F);
				
				var unlocked = (GameObject) Instantiate(ChapterUnlockedPrefabs[chapter]);
				unlocked.transform.parent = chapterPanel.transform;
				unlocked.transform.localScale = UnityEngine.Vector3.one;
				unlocked.transform.localPosition = new UnityEngine.Vector3(-160F, -55F, 0F);
				
				Chapters[chapter] = new ChapterDataCompressed(locked, unlocked, labelChapter, labelStory);
								
				for (int i = 0; i < 5; i++) {
					// Five vertical road pieces at x -150, spaced 45 apart around y -55: y 35,
					// -10, -55, -100 and -145.
					CreateRoad(chapterPanel, new UnityEngine.Vector3(startX, -55 - (i - 2) * 45));
				}
				
				if (chapter >= 10) {
					break;
				}
				
				for (int i = chapter * 25; i < (chapter + 1) * 25; i++) {
					var go = (GameObject) Instantiate(LevelButtonPrefab);
					go.name = "Button Level " + (i + 1);
					
					NGUITools.SetLayer(go, LevelButtonRoot.gameObject.layer);
					
					go.transform.parent = chapterPanel.transform;
					
					// GetLocalPosition returns map coordinates, so the panel's offset is
					// subtracted to place the button inside its chapter panel.
					var localPosition = GetLocalPosition(i) - chapterPanel.transform.localPosition;
					go.transform.localPosition = localPosition;
					go.transform.localScale = UnityEngine.Vector3.one;
					go.hideFlags = HideFlags.HideInHierarchy;
					
					BindEvent(i, go);
					
					var button = go.GetComponent<LevelButtonData>();
					button.LabelLevelNumber.text = string.Format("{0}", i + 1);
					
					var dragCamera = go.GetComponent<UIDragCamera>();
					dragCamera.draggableCamera = MapScrollViewCamera;
					
					LevelButtons[i] = new LevelButtonDataCompresed(i, button.SpriteStars, button.SpriteLock);
					Destroy(button);
					
					// Same snake layout as GetLocalPosition: rows of three, left to right on even
					// rows and right to left on odd rows. For example, index 4 in a chapter is row
					// 1 (odd), so col = 2 - 1 = 1.
					var row = (i % 25) / 3;
					var isEvenRow = row % 2 == 0;
					var col = isEvenRow ? (i % 25) % 3 : 2 - (i % 25) % 3;
					
					// Horisontal dir
					for (int j = 0; j < 3 && i % 25 != 24; j++) {
						// Of the offsets -45, 0 and +45, column 0 keeps only +45, column 2 only
						// -45 and column 1 both, filling x -105, -60, 30 and 75 between the
						// buttons. The chapter's last button (index 24) gets none.
						if ((col == 0 && j <= 1) || (col == 2 && j >= 1) || 
							(col == 1 && j == 1)) {
							continue;
			 			}
						
						CreateRoad(chapterPanel, new UnityEngine.Vector3(localPosition.x + 45 * (j - 1), localPosition.y), 90.0F);
					}
					
					// Last col to next row
					if ((isEvenRow && col == 2) || (!isEvenRow && col == 0)) {
						// The button that ends a row gets pieces 45 and 90 units below it,
						// bridging the 90-unit gap to the next row.
						for (int j = 1; j < 3; j++) {
							CreateRoad(chapterPanel, new UnityEngine.Vector3(localPosition.x, localPosition.y - j * 45));
						}
					}
				}
				
				yield return null;
			}
			
			// Scroll bounds are refreshed only once every panel exists.
			MapScrollViewCamera.UpdateScrollBars(true);
			
			IsReady = true;
		}
		
		/// <summary>
		/// Always uses the straight prefab; eulerZ 90 lays it horizontally.
		/// </summary>
		void CreateRoad(UIPanel chapterPanel, UnityEngine.Vector3 localPosition, float eulerZ = 0.0F)
		{
			var road = (GameObject) Instantiate(RoadStraightPrefab);
			road.hideFlags = HideFlags.HideInHierarchy;
			road.transform.parent = chapterPanel.transform;
			road.transform.localScale = UnityEngine.Vector3.one;
			road.transform.localPosition = localPosition;
			road.transform.eulerAngles = new UnityEngine.Vector3(0.0F, 0.0F, eulerZ);
			
			var sprite = road.GetComponent<UISprite>();
			sprite.depth = 0;
		}
		
		/// <summary>
		/// Chapters start at y 250 and step down 990 units each; chapter 2 sits at y -1730.
		/// </summary>
		public static UnityEngine.Vector3 GetChapterPosition(int chapter)
		{
			return new UnityEngine.Vector3(0, 250F - 990.0F * chapter);
		}
		
		/// <summary>
		/// Map position of zero-based level i. For example, i = 30 is chapter 1, row 1 (odd) and
		/// column 2 - 2 = 0, which gives (-150, -740 - 90 - 180) = (-150, -1010).
		/// </summary>
		public static UnityEngine.Vector3 GetLocalPosition(int i)
		{
			var row = (i % 25) / 3;
			var isEvenRow = row % 2 == 0;
			
			return GetChapterPosition(i / 25) + new UnityEngine.Vector3(startX + 135 * (isEvenRow ? (i % 25) % 3 : 2 - (i % 25) % 3), -rowSize * row - chapterHeadSize);
		}
		
		void BindEvent(int level, GameObject go)
		{
			// Each closure captures its own level argument, so every button reports its own index.
			UIEventListener.Get(go).onClick = delegate(GameObject _) {
				CallOnLevelClicked(level); 
			};
		}
		
		private void CallOnLevelClicked(int level)
		{
			// Does nothing until a listener is assigned.
			if (OnLevelClicked != null) {
				OnLevelClicked(level);
			}
		}
		
		public void SetInactive()
		{
			PanelListLevels.SetActive(false);
			RootListLevels.SetActive(false);
			PanelRestoreGame.SetActive(false);
		}
	}
}
