/*
 * Serializable inspector entry linking a level number and tutorial type to its content object.
 */
using System;

using UnityEngine;
using GameModel;

namespace Assets.Scripts.Model
{
	[Serializable]
	public class TutorialBinding
	{
		public int LevelNumber;
		public TutorialType TutorialType;
		public GameObject Content;
	}
}
