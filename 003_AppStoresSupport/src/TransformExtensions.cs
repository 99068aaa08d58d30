/*
 * Extension helpers on Transform: activating and destroying children, listing children, setting
 * layers recursively, editing one axis of position or scale, and finding edge points from position
 * and lossy scale. position, localPosition and localScale return struct copies, so each setter
 * edits a copy and assigns it back.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class TransformExtensions
{
    //thanks https://forum.unity.com/threads/enable-disable-gameobject-via-transform.830919/#post-5668729
    public static void SetActive(this Transform t, bool active)
    {
        t.gameObject.SetActive(active);
    }

    public static void DestroyAllChildren(this Transform t)
    {
        // Object.Destroy takes effect later in the frame, so the children stay in place while the
        // loop walks over them.
        foreach (Transform child in t)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void DestroyAllChildren(this Transform t, float delay)
    {
        foreach (Transform child in t)
        {
            UnityEngine.Object.Destroy(child.gameObject, delay);
        }
    }

    public static void SetActiveAllChildren(this Transform t, bool value)
    {
        foreach (Transform child in t)
        {
            // Only direct children change; t and any grandchildren keep their own active state.
            child.gameObject.SetActive(value);
        }
    }

    //does not recurse
    public static List<Transform> GetImmediateChildren(this Transform t)
    {
        var ts = new List<Transform>();
        foreach (Transform child in t)
        {
            // The list is filled once, so later changes to the hierarchy do not alter it.
            ts.Add(child);
        }
        return ts;
    }

    //recurses
    public static List<Transform> GetChildrenRecursively(this Transform t)
    {
        var ts = new List<Transform>();
        getChildrenRecursively(t, ts);
        return ts;
    }

    static void getChildrenRecursively(Transform parent, List<Transform> ts)
    {
        // Depth-first, each parent before its children, and t itself excluded: A with children B
        // (holding C) and D gives B, C, D.
        foreach(Transform child in parent)
        {
            ts.Add(child);
            getChildrenRecursively(child, ts);
        }
    }

    public static void SetLayerRecursively(this Transform t, int layer)
    {
        // Starts with t itself, unlike the child listers.
        t.gameObject.layer = layer;
        foreach(Transform childT in t)
        {
            childT.SetLayerRecursively(layer);
        }
    }


    public static void SetLocalPositionX(this Transform t, float x)
    {
        Vector3 v3 = t.localPosition;
        v3.x = x;
        t.localPosition = v3;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 v3 = t.localPosition;
        v3.y = y;
        t.localPosition = v3;
    }

    public static void SetLocalPositionZ(this Transform t, float z)
    {
        Vector3 v3 = t.localPosition;
        v3.z = z;
        t.localPosition = v3;
    }

    public static void AddToLocalPositionX(this Transform t, float x)
    {
        Vector3 v3 = t.localPosition;
        v3.x += x;
        t.localPosition = v3;
    }

    public static void AddToLocalPositionY(this Transform t, float y)
    {
        Vector3 v3 = t.localPosition;
        v3.y += y;
        t.localPosition = v3;
    }

    public static void AddToLocalPositionZ(this Transform t, float z)
    {
        Vector3 v3 = t.localPosition;
        v3.z += z;
        t.localPosition = v3;
    }

    public static void SetPositionX(this Transform t, float x)
    {
        // Works in world space, so any parent transform is taken into account.
        Vector3 v3 = t.position;
        v3.x = x;
        t.position = v3;
    }

    public static void SetPositionY(this Transform t, float y)
    {
        Vector3 v3 = t.position;
        v3.y = y;
        t.position = v3;
    }

    public static void SetPositionZ(this Transform t, float z)
    {
        Vector3 v3 = t.position;
        v3.z = z;
        t.position = v3;
    }

    public static void AddToPositionX(this Transform t, float x)
    {
        Vector3 v3 = t.position;
        v3.x += x;
        t.position = v3;
    }

    public static void AddToPositionY(this Transform t, float y)
    {
        Vector3 v3 = t.position;
        v3.y += y;
        t.position = v3;
    }

    public static void AddToPositionZ(this Transform t, float z)
    {
        Vector3 v3 = t.position;
        v3.z += z;
        t.position = v3;
    }


    public static void SetLocalScaleX(this Transform t, float x)
    {
        Vector3 v3 = t.localScale;
        v3.x = x;
        t.localScale = v3;
    }

    public static void SetLocalScaleY(this Transform t, float y)
    {
        Vector3 v3 = t.localScale;
        v3.y = y;
        t.localScale = v3;
    }

    public static void SetLocalScaleZ(this Transform t, float z)
    {
        Vector3 v3 = t.localScale;
        v3.z = z;
        t.localScale = v3;
    }

    public static void AddToLocalScaleX(this Transform t, float x)
    {
        Vector3 v3 = t.localScale;
        v3.x += x;
        t.localScale = v3;
    }

    public static void AddToLocalScaleY(this Transform t, float y)
    {
        Vector3 v3 = t.localScale;
        v3.y += y;
       t.localScale = v3;
    }

    public static void AddToLocalScaleZ(this Transform t, float z)
    {
        Vector3 v3 = t.localScale;
        v3.z += z;
        t.localScale = v3;
    }

    public static void SetLocalScaleXAndKeepAspect(this Transform t, float x)
    {
        var currentScale = t.localScale;
        // Scales every axis by the same ratio: (2,4,1) with x = 1 gives multiplier 0.5 and a new
        // scale of (1,2,0.5).
        var multiplier = x / currentScale.x;
        t.localScale = currentScale * multiplier;
    }

    public static void SetLocalScaleYAndKeepAspect(this Transform t, float y)
    {
        var currentScale = t.localScale;
        // Same ratio rule, driven by the y axis.
        var multiplier = y / currentScale.y;
        t.localScale = currentScale * multiplier;
    }

    public static void SetLocalScaleZAndKeepAspect(this Transform t, float z)
    {
        var currentScale = t.localScale;
        // Same ratio rule, driven by the z axis.
        var multiplier = z / currentScale.z;
        t.localScale = currentScale * multiplier;
    }
    //Lossy Scale coordinates for left/right/up/down
    //Assumes the object will end up being a bounding sphere. i.e. Mujis.
    public static Vector3 Center(this Transform t)
    {
        return t.position;
    }

    public static Vector3 Left(this Transform t)
    {
        // Edges lie half of lossyScale either side of the position: position (0,0) with lossyScale
        // (2,4) gives Left (-1,0), Right (1,0), Top (0,2) and Bottom (0,-2). Rotation is not
        // considered.
        var v3 = t.position;
        v3.x -= t.lossyScale.x * 0.5f;
        return v3;
    }

    public static float LeftX(this Transform t)
    {
        // Gives the x of Left() without building the vector.
        return t.position.x - t.lossyScale.x * 0.5f;
    }

    public static Vector3 Right(this Transform t)
    {
        var v3 = t.position;
        v3.x += t.lossyScale.x * 0.5f;
        return v3;
    }

    public static float RightX(this Transform t)
    {
        return t.position.x + t.lossyScale.x * 0.5f;
    }

    public static Vector3 Top(this Transform t)
    {

        var v3 = t.position;
        v3.y += t.lossyScale.y * 0.5f;
        return v3;
    }
    public static float TopY(this Transform t)
    {
        return t.position.y + t.lossyScale.y * 0.5f;
    }

    public static Vector3 Bottom(this Transform t)
    {

        var v3 = t.position;
        v3.y -= t.lossyScale.y * 0.5f;
        return v3;
    }

    public static float BottomY(this Transform t)
    {
        return t.position.y - t.lossyScale.y * 0.5f;
    }

    public static Vector3 TopLeft(this Transform t)
    {
        // Combines both offsets: with the same numbers, TopLeft is (-1,2) and BottomRight is
        // (1,-2).
        var v3 = t.position;
        v3.x -= t.lossyScale.x * 0.5f;
        v3.y += t.lossyScale.y * 0.5f;
        return v3;
    }

    public static Vector3 TopRight(this Transform t)
    {
        var v3 = t.position;
        v3.x += t.lossyScale.x * 0.5f;
        v3.y += t.lossyScale.y * 0.5f;

        return v3;
    }

    public static Vector3 BottomLeft(this Transform t)
    {
        var v3 = t.position;
        v3.x -= t.lossyScale.x * 0.5f;
        v3.y -= t.lossyScale.y * 0.5f;

        return v3;
    }

    public static Vector3 BottomRight(this Transform t)
    {
        var v3 = t.position;
        v3.x += t.lossyScale.x * 0.5f;
        v3.y -= t.lossyScale.y * 0.5f;

        return v3;
    }
}
