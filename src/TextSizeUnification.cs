/*
 * Keeps all enabled labels with this component at the smallest font size among them, shared
 * through static fields and reset once all are disabled.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class TextSizeUnification : MonoBehaviour
{
  public TextMeshProUGUI label;

  public static float size = float.MaxValue;

  public static List<TextMeshProUGUI> labels = new List<TextMeshProUGUI>();

  void Awake()
  {
    label = GetComponent<TextMeshProUGUI>();
  }

  void OnEnable()
  {
    labels.Add(label);
    Invoker.InvokeDelayed(ChangeSize, 0.25f);
  }

  void ChangeSize()
  {
    // A smaller label lowers the shared size for all, so labels at 40 and 32 both become 32; a
    // larger one is capped to it.
    if (label.fontSize < size)
    {
      size = label.fontSize;
      foreach (var x in labels)
      {
        x.fontSizeMax = size;
        x.fontSize = size;
      }
    }
    else
    {
      label.fontSizeMax = size;
      label.fontSize = size;
    }
  }

  void OnDisable()
  {
    labels.Remove(label);
    if (labels.Count == 0)
    {
      size = float.MaxValue;
    }
  }
}
