/*
 * Keeps recycled note objects in one list per MujiType, indexed by the enum's integer value.
 * GetFromPool takes the first stored object of that type or, when none is left, instantiates the
 * type's prefab and colors it. AddToPool parks an object under the pool's transform in its type's
 * list. InitializePool must run before either method, because it creates the lists.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MujiPool : MonoBehaviour {
    List<MujiController>[] notePool;

    public void InitializePool() {
        // Casting a type to int indexes this array, so the MujiType values must run from zero to
        // the count minus one.
        int numDifferentTypesOfNote = Enum.GetValues(typeof(MujiType)).Length;

        notePool = new List<MujiController>[numDifferentTypesOfNote];

        for (int i = 0; i < numDifferentTypesOfNote; i++) {
            notePool[i] = new List<MujiController>();
            // cada categoria de pool é uma lista de notas
        }
    }

    /// <summary>
    /// Initialises the pool in the scene (or kept across scenes), for callers without a reference
    /// to it.
    /// </summary>
    public static void InitializeMujiPool() {
        FindObjectOfType<MujiPool>().InitializePool();
    }

    public MujiController GetFromPool(MujiType mujiType, Transform newParent) {
        MujiController noteComponent = null;

        int indexInPool = (int)mujiType;

        if (notePool[indexInPool].Count == 0) {
            GameObject notePrefabToInstantiate = mujiType.MujiTypeToPrefab();

            GameObject noteInstance = Instantiate(notePrefabToInstantiate);

            noteComponent = noteInstance.GetComponentInChildren<MujiController>();
            // Only new objects are typed and colored here; a reused object keeps the type and
            // colors it got when it was created.
            noteComponent.SetMujiType(mujiType);
            noteComponent.InitializeMujiSprites();
        } else {
            noteComponent = notePool[indexInPool][0];
            notePool[indexInPool].RemoveAt(0);
        }

        // Passing false for worldPositionStays keeps the local position, rotation and scale under
        // the new parent.
        noteComponent.transform.SetParent(newParent, false);

        return noteComponent;
    }

    public void AddToPool(MujiController mujiController) {
        mujiController.transform.SetParent(this.transform, false);
        notePool[(int)mujiController.mujiType].Add(mujiController);
    }
}
