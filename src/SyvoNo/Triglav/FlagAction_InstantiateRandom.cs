/*
 * Spawns prefabs at a list of positions in random order and reports completion up a tree of nested
 * spawners. Awake shuffles the positions, shuffles the prefabs when there are more of them than
 * positions, and sums the default weights; Start collects the completion actions. actionProc
 * places prefab i at position i, or a weighted random default when the list runs out. It then
 * links any spawners found in the new objects to this one as children and counts them. Once every
 * child has called back, or at once when there are none, this spawner dispatches its completion
 * actions and notifies its own parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav {
    public class FlagAction_InstantiateRandom : MonoBehaviour {
        /// <summary>
        /// Set by the parent's actionProc when this component sits in an object that the parent
        /// spawned; it stays null for a root spawner.
        /// </summary>
        [HideInInspector]
        public FlagAction_InstantiateRandom parentInstantiateRandom;

        public Transform onCompleteActions;
        /// <summary>
        /// Completion actions found under onCompleteActions. They are filled in Start and
        /// dispatched with the match type.
        /// </summary>
        protected List<FlagController.IFlagAction> _onCompleteActions;

        public List<FlagController_InstantiationPositionSet> positions;
        public List<FlagController_ShufflePrefabSet> prefabs;
        public List<FlagController_RandomPrefabSet> defaultPrefabs;
        /// <summary>
        /// Total of the defaultPrefabs weights, computed once in Awake and passed to
        /// randomPrefabSetSelect on every pick.
        /// </summary>
        protected int defaultsFullWeight = 0;
        /// <summary>
        /// Number of child spawners linked during actionProc. Completion fires once
        /// onCompleteCallbackCount plus the current call reaches this count.
        /// </summary>
        protected int childInstantiateRandomCount = 0;
        public bool isComplete = false;
        protected int onCompleteCallbackCount = 0;


        protected void Awake () {
            positionsShuffle (this.positions);
            // Only the first positions.Count prefabs are ever used, so prefabs are reshuffled only
            // when there are more of them than positions. Otherwise the shuffled positions already
            // vary where each prefab lands.
            if ((this.prefabs != null) && (this.prefabs.Count > this.positions.Count)) {
                prefabsShuffle (this.prefabs);
            }
            this.defaultsFullWeight = init_defaultRandomPrefabs (this.defaultPrefabs);
        }

        protected void Start () {
            this._onCompleteActions = new List<FlagController.IFlagAction> ();
            FlagController.getFlagActions (this.onCompleteActions, this._onCompleteActions);
        }



        /// <summary>
        /// Gives every entry a fresh random weight in [0, int.MaxValue) and then sorts with the
        /// type's own Comparer; a null or empty list is left untouched.
        /// </summary>
        private static void positionsShuffle (List<FlagController_InstantiationPositionSet> positions) {
            if ((positions != null) && (positions.Count > 0)) {
                foreach (FlagController_InstantiationPositionSet v in positions) {
                    v.weight = UnityEngine.Random.Range (0, int.MaxValue);
                }

                FlagController_InstantiationPositionSet.Comparer com = new FlagController_InstantiationPositionSet.Comparer ();
                positions.Sort (com);
            }
        }

        /// <summary>
        /// Same reshuffle as positionsShuffle, applied to the shuffle prefab sets.
        /// </summary>
        private static void prefabsShuffle (List<FlagController_ShufflePrefabSet> prefabs) {
            if ((prefabs != null) && (prefabs.Count > 0)) {
                foreach (FlagController_ShufflePrefabSet v in prefabs) {
                    v.weight = UnityEngine.Random.Range (0, int.MaxValue);
                }

                FlagController_ShufflePrefabSet.Comparer com = new FlagController_ShufflePrefabSet.Comparer ();
                prefabs.Sort (com);
            }
        }

        /// <summary>
        /// Sorts the defaults with their Comparer, which fixes the order that randomPrefabSetSelect
        /// walks, and returns the summed weight; the result is 0 for a null or empty list.
        /// </summary>
        private static int init_defaultRandomPrefabs (List<FlagController_RandomPrefabSet> defaultPrefabs) {
            int fullWeight = 0;
            if ((defaultPrefabs != null) && (defaultPrefabs.Count > 0)) {
                FlagController_RandomPrefabSet.Comparer com = new FlagController_RandomPrefabSet.Comparer ();
                defaultPrefabs.Sort (com);

                for (int i = 0; i < defaultPrefabs.Count; i++) {
                    fullWeight += defaultPrefabs[i].weight;
                }
            }
            return fullWeight;
        }

        /// <summary>
        /// Weighted pick. A single entry is returned directly and an empty list gives null.
        /// Otherwise the roll runs from 1 to the weight total, since Random.Range's int maximum is
        /// exclusive, hence the +1. Weights are subtracted from the back until the remainder drops
        /// to the roll. Example with weights [1, 3] and total 4: the roll is 1 to 4. Index 1 leaves
        /// 5-3=2 and is taken for rolls 2 to 4; index 0 leaves 1 and is taken for roll 1, so the
        /// odds are 1:3.
        /// </summary>
        private static FlagController_RandomPrefabSet randomPrefabSetSelect (List<FlagController_RandomPrefabSet> prefabs, int fullWeight) {
            int selectedIndex = prefabs.Count - 1;
            if (selectedIndex == 0) {
                return prefabs[selectedIndex];
            } else if (selectedIndex > 0) {
                fullWeight += 1;
                int sum = fullWeight;
                int roll = UnityEngine.Random.Range (1, fullWeight);
                for (int i = prefabs.Count - 1; i >= 0; i--) {
                    sum -= prefabs[i].weight;
                    if (sum <= roll) {
                        selectedIndex = i;
                        break;
                    }
                }
                // If no remainder ever reaches the roll, selectedIndex keeps its starting value,
                // the last entry.
                return prefabs[selectedIndex];
            } else {
                return null;
            }
        }



        protected void actionProc () {
            // Cleared here and set again only when every linked child spawner has reported back.
            this.isComplete = false;

            //再送用親を定義しながら
            bool hasChild = false;
            for (int i = 0; i < this.positions.Count; i++) {
                GameObject go;
                // Position i takes prefab i while the prefab list lasts; later positions draw a
                // weighted default instead.
                if ((this.prefabs != null) && (this.prefabs.Count > i)) {
                    go = FlagController.InstantiationPrefab (this.prefabs[i].prefab, this.positions[i].instName, this.positions[i].transform, null, this.transform, this.positions[i].worldPositionStays);
                } else if ((this.defaultPrefabs != null) && (this.defaultPrefabs.Count > 0)) {
                    go = FlagController.InstantiationPrefab (randomPrefabSetSelect (this.defaultPrefabs, this.defaultsFullWeight).prefab, this.positions[i].instName, this.positions[i].transform, null, this.transform, this.positions[i].worldPositionStays);
                } else {
                    // With no default prefabs, the positions beyond the prefab list stay empty.
                    continue;
                }
                //そのまま送信用に記録
                FlagAction_InstantiateRandom[] childSpawners = go.GetComponentsInChildren<FlagAction_InstantiateRandom> ();
                // GetComponentsInChildren also returns a spawner on the new object's root. Each
                // one found is linked to this spawner and counted, so it has to call back before
                // this spawner completes.
                foreach (FlagAction_InstantiateRandom childAction in childSpawners) {
                    if (childAction != null) {
                        childAction.parentInstantiateRandom = this;
                        hasChild = true;
                        this.childInstantiateRandomCount++;
                    }
                }
            }

            // With no linked children nothing would ever call back, so completion is reported
            // immediately.
            if (!hasChild) {
                this.onCompleteInstantiateRandom ();
            }
        }

        /// <summary>
        /// Called once per finished child, or once directly when there are none. Example with three
        /// children: the first two calls test 1&gt;=3 and 2&gt;=3, fail, and raise the counter. The
        /// third call passes 3&gt;=3, dispatches, notifies the parent and resets both counters.
        /// With zero children, 0+1&gt;=0 passes at once.
        /// </summary>
        public void onCompleteInstantiateRandom () {
            if (this.onCompleteCallbackCount + 1 >= this.childInstantiateRandomCount) {
                FlagController.doFlagActionDispatch (this._onCompleteActions, FlagControllerActionType.match);
                // Uses Unity's object truth test, which is false both for null and for a destroyed
                // parent.
                if (this.parentInstantiateRandom) {
                    this.parentInstantiateRandom.onCompleteInstantiateRandom ();
                }
                // Set after the parent has been notified. The counters are then reset so the next
                // actionProc starts from zero.
                this.isComplete = true;
                this.childInstantiateRandomCount = 0;
                this.onCompleteCallbackCount = 0;
            } else {
                this.onCompleteCallbackCount++;
            }
        }

        /// <summary>
        /// The action type is ignored; every call spawns again.
        /// </summary>
        public void doInstantiateRandomAction (FlagControllerActionType actionsType) {
            this.actionProc ();
        }
    }
}
