/*
 * Keeps the level's inventory display in step with the game. There is one InventoryObject per
 * shown hero sprite and per shown resource sprite; each is created on first appearance and
 * recounted on every change event from the level and unit controllers. Hero holders are destroyed
 * when their type has no workers, but resource holders are kept once created.
 */
using System.Collections.Generic;
using System.Linq;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.UI;

namespace game {
	public class ResourcesPanel : MonoBehaviour {
		[SerializeField] private InventoryObject _inventoryObjectPrefab;
		[SerializeField] private Transform _baseResourcesTransform;
		[SerializeField] private Transform _inventoryTransform;
		[SerializeField] private Transform _heroesTransform;
		[SerializeField] public PeopleTypeToSpriteDict PeopleTypesToShow;
		[SerializeField] public SpriteToActionDict ApplicableResources;
		[SerializeField] public SpriteToActionDict NonSpendableResources;
		/// <summary>
		/// Holders are keyed by sprite, so entries that share one sprite share a holder.
		/// </summary>
		private readonly Dictionary<Sprite, InventoryObject> _resourceHolders = new Dictionary<Sprite, InventoryObject>();
		private readonly Dictionary<Sprite, InventoryObject> _heroesHolders = new Dictionary<Sprite, InventoryObject>();
		private CUnitController _unitController;
		private CLevelController _levelController;
		
		private void UpdateHeroes() {
			var heroes = _unitController.GetWorkers().FindAll(w => PeopleTypesToShow.Keys.Contains(w.WorkerType));

			foreach (var worker in heroes) {
				var img = PeopleTypesToShow[worker.WorkerType];
				// Counts are per type: three workers of one shown type give one holder with count
				// 3, set once per worker.
				var count = heroes.Count(w => w.WorkerType == worker.WorkerType);
				if (!_heroesHolders.ContainsKey(img)) {
					var item = Instantiate(_inventoryObjectPrefab);
					var settings = new InventoryObjectSettings() {
						Image = img,
						Count = count,
						Type = InventoryObjectType.Hero
					}; 
					item.Init(settings);
					item.transform.SetParent(_heroesTransform, false);
					_heroesHolders[img] = item;
				}

				_heroesHolders[img].UpdateCount(count);
			}

			foreach (var (workerType, img) in PeopleTypesToShow) {
				// This second pass drops the holders of shown types that now have no workers.
				if (heroes.Count(w => w.WorkerType == workerType) == 0 && _heroesHolders.ContainsKey(img)) {
					Destroy(_heroesHolders[img].gameObject);
					_heroesHolders.Remove(img);
				}
			}
		}

		private void UpdateResources(ResourceList resourceList) {
			foreach (var (resKey, count) in resourceList) {
				// Resources rejected by ResourceList.IsNeedShow get no holder.
				if (!ResourceList.IsNeedShow(resKey)) {
					continue;
				}

				if (!_resourceHolders.ContainsKey(resKey)) {
					var item = Instantiate(_inventoryObjectPrefab);
					var settings = new InventoryObjectSettings() {
						Image = resKey,
						Count = count,
						Type = GetInventoryItemTypeBySprite(resKey)
					};
					if (ApplicableResources.ContainsKey(resKey)) {
						settings.OnClickFunction = ApplicableResources[resKey];
					}

					// A non-spendable item sends the level controller the message named in
					// NonSpendableResources, with the sprite as argument. This happens only when
					// its holder is first made.
					if (settings.Type == InventoryObjectType.NonSpendableItem) {
						CLevelController.Instance.SendMessage(NonSpendableResources[resKey], resKey);
					}
					
					item.Init(settings);
					// Base resources go to their own row, and every other item goes to the
					// inventory.
					var parent = item.Settings.Type == InventoryObjectType.BaseResource
						? _baseResourcesTransform
						: _inventoryTransform;
					item.transform.SetParent(parent, false);
					_resourceHolders[resKey] = item;
				}

				_resourceHolders[resKey].UpdateCount(count);
			}
		}

		private InventoryObjectType GetInventoryItemTypeBySprite(Sprite resKey) {
			// The base check comes first. Otherwise, presence in NonSpendableResources marks an
			// item as non-spendable.
			if (ResourceList.IsBase(resKey)) {
				return InventoryObjectType.BaseResource;
			} else {
				return NonSpendableResources.ContainsKey(resKey)
					? InventoryObjectType.NonSpendableItem
					: InventoryObjectType.SpendableItem;
			}
		}

		private void UpdateResourcePanelUi() {
			UpdateResources(_levelController.Resources);
		}

		private void Awake() {
			_levelController = CLevelController.Instance;
			_unitController = _levelController.GetUnitController();
			_levelController.OnResourceCountChange.AddListener(UpdateResourcePanelUi);
			_unitController.OnWorkersCountChange.AddListener(UpdateHeroes);
			// Listeners are added first, then both lists are built once so the panel is filled
			// without waiting for a change.
			UpdateHeroes();
			UpdateResourcePanelUi();
		}
	}

	[System.Serializable]
	public class PeopleTypeToSpriteDict : SerializableDictionaryBase<E_PEOPLE_TYPE, Sprite> { }

	[System.Serializable]
	public class SpriteToActionDict : SerializableDictionaryBase<Sprite, string> { }
}
