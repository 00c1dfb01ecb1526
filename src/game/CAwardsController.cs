/*
 * Tracks award progress on the player profile. Collectable counts are added there, and each award
 * of that collectable type whose threshold is reached is marked completed. The game controller and
 * profile are cached in Awake, so every method needs Awake to have run.
 */
namespace game
{
    using UnityEngine;

    public class CAwardsController : MonoBehaviour
    {
        GameController _gameController;
        IPlayerProfile _profile;

        public void AddAwardCollectableProgress(AwardCollectableType collectableType, int progressAmount = 1)
        {
            _profile.AddCollectable(collectableType, progressAmount);

            // Example: a count of 4 plus 1 gives 5; uncompleted awards of this type that need 5
            // complete, and those that need 10 stay open.
            _gameController.AwardsConfig.FindAll((AwardInfo a) => 
                a.AwardCollectableType == collectableType && !_profile.IsAwardCompleted(a.Name))
                .ForEach((AwardInfo award) => {
                {
                    if (_profile.GetCollectable(collectableType) >= award.CollectableAmount)
                    {
                        _profile.SetAwardCompleted(award.Name);   
                    }
                }
            });
        }

        public AwardInfo GetAwardInfo(AwardType type)
        {
            // Returns the first configured award of this type, or the default value when none
            // matches.
            return _gameController.AwardsConfig.Find((AwardInfo a) => a.Name == type);
        }

        public void SetAwardCompleted(AwardType type)
        {
            _profile.SetAwardCompleted(type);
        }

        void Awake()
        {
            _gameController = GameController.Instance;
            _profile = _gameController.Profile;
        }
    }
}
