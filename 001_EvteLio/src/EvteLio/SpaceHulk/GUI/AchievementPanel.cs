/*
 * Builds a vertical list of achievement entries when the panel wakes. Load instantiates one holder
 * per achievement in the repository, parents it under objectParent and appends it to objects.
 * Arrange then stacks every entry in objects from the top down and refreshes the scroll view's
 * scrollbars.
 */
using UnityEngine;
using System.Collections.Generic;
using GarroTix.Achievements;

namespace EvteLio.SpaceHulk.GUI
{
  public class AchievementPanel : MonoBehaviour
  {
    [SerializeField]
    private AchievementHolder holderPrefab;

    [SerializeField]
    private UIScrollView scrollingPanel;
    [SerializeField]
    private GameObject objectParent;

    [SerializeField]
    private List<AchievementHolder> objects;

    private List<AchievementHolder> holders;

    [SerializeField]
    private float leading = 10f;

    [SerializeField]
    private float objectSize = 100f;

    private void Awake()
    {
      this.Load();
    }

    private void Load()
    {
      foreach(Achievement achievement in AchievementRepository.Instance.Achievements.Values)
      {
        AchievementHolder holder = UnityEngine.Object.Instantiate(this.holderPrefab) as AchievementHolder;
        // Assigning transform.parent keeps the world transform, so the local position, scale and
        // rotation are reset just below to put the copy at the parent's origin.
        holder.transform.parent = this.objectParent.transform;

        // An achievement counts as completed only at a fraction of 1.0 or more, so 0.99 shows as
        // incomplete.
        bool completedAchievement = achievement.GetPercentageComplete() >= 1.0f;

        holder.Initialize(Localizer.GetText(achievement.Name), Localizer.GetText(achievement.Description), achievement.Code, completedAchievement);
        holder.transform.localPosition = Vector3.zero;
        holder.transform.localScale = new Vector3(1f, 1f, 1f);
        holder.transform.localRotation = Quaternion.identity;

        this.objects.Add(holder);
      }
      this.Arrange();
    }

    private void Arrange()
    {
      // Each entry sits leading + objectSize below the one before it. With the defaults 10 and
      // 100, the y values run 0, -110, -220. Entries already in the serialized list come first.
      float y = 0f;
      for(int i = 0; i < this.objects.Count; i++)
      {
        this.objects[i].transform.localPosition = new Vector3(this.objects[i].transform.localPosition.x, y, -1f);
        y -= (this.leading + this.objectSize);
      }
      this.scrollingPanel.UpdateScrollbars(true);
    }

  }
}
