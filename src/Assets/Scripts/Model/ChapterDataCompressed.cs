/*
 * Read-only bundle of one chapter's UI parts: the objects shown in the incomplete and completed
 * states and the chapter and story labels, all set at construction.
 */
using UnityEngine;

namespace Assets.Scripts.Model
{
    public class ChapterDataCompressed
    {
        public readonly GameObject Incompleted;
        public readonly GameObject Completed;
        public readonly UILabel Chapter;
        public readonly UILabel Story;

        public ChapterDataCompressed(GameObject incompleted, GameObject completed, UILabel chapter, UILabel story)
        {
            Incompleted = incompleted;
            Completed = completed;
            Story = story;
            Chapter = chapter;
        }
    }
}
