using System;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Psychic powers and apothecary abilities: each skill names the action view that carries it
    /// out (SkillData.ViewClass); availability and use go through the ActionManager with the skill's
    /// id as argument (the views that need the skill read its id from their last argument).
    /// </summary>
    public class LibrarianActions
    {
        private static LibrarianActions instance;

        public static LibrarianActions Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LibrarianActions();
                }
                return instance;
            }
        }

        public bool IsAvailable(SkillData ability)
        {
            Type viewType = GetViewType(ability);
            return viewType != null && ActionManager.Instance.IsAvaliable(viewType, ability.Id);
        }

        public void PerformAction(SkillData ability)
        {
            Type viewType = GetViewType(ability);
            if (viewType != null)
            {
                ActionManager.Instance.SafeSelectAction(viewType, ability.Id);
            }
        }

        private static Type GetViewType(SkillData ability)
        {
            if (ability == null || string.IsNullOrEmpty(ability.ViewClass))
            {
                return null;
            }
            return Type.GetType(ability.ViewClass);
        }
    }
}
