/*
 * Builds game objects in code. obj makes a named object with the given components and can parent
 * it. Each other builder goes through obj, adds its one game or UI component and sets its first
 * fields. ui puts RectTransform at the front of the component list, and text, image, button,
 * slider and input are all built through ui.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small builders for the objects that scenes and prefabs are made of, in their plainest form.
/// </summary>
public static class parts
{
    public static GameObject obj(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        // SetParent with false keeps the local values, so a position set afterwards is relative to
        // the parent.
        if (parent)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject obj(string name, Transform parent, Vector3 local_pos, params Type[] types)
    {
        GameObject go = obj(name, parent, types);
        go.transform.localPosition = local_pos;
        return go;
    }

    // A box of armour: its scale is the plate's size.
    public static armor plate(string name, Transform parent, Vector3 local_pos, Vector3 size, float thickness)
    {
        GameObject go = obj(name, parent, local_pos, typeof(BoxCollider), typeof(MeshRenderer));
        go.transform.localScale = size;
        armor a = go.AddComponent<armor>();
        a.thickness = thickness;
        return a;
    }

    public static GameObject ui(string name, Transform parent, params Type[] types)
    {
        // Makes room for RectTransform at the front: asking for Image and Button gives
        // RectTransform, Image, Button.
        Type[] all = new Type[types.Length + 1];
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        return obj(name, parent, all);
    }

    public static Text text(string name, Transform parent, string content)
    {
        Text t = ui(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = content;
        return t;
    }

    public static Image image(string name, Transform parent)
    {
        return ui(name, parent, typeof(Image)).GetComponent<Image>();
    }

    // A button with its label as a child Text.
    public static Button button(string name, Transform parent, string label, UnityAction on_click)
    {
        Button b = ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The label is a child Text, which is what lets commands find a button by its text.
        text("label", b.transform, label);
        if (on_click != null)
            b.onClick.AddListener(on_click);
        return b;
    }

    public static Slider slider(string name, Transform parent, float min, float max, UnityAction<float> on_change)
    {
        Slider s = ui(name, parent, typeof(Slider)).GetComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        if (on_change != null)
            s.onValueChanged.AddListener(on_change);
        return s;
    }

    public static InputField input(string name, Transform parent)
    {
        return ui(name, parent, typeof(InputField)).GetComponent<InputField>();
    }

    public static AudioSource audio(GameObject go, string clip)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        // The clip has to be registered under SFX first. prefabs.build_all registers all clips
        // before it builds anything with sound.
        a.clip = Resources.Load<AudioClip>("SFX/" + clip);
        return a;
    }
}
