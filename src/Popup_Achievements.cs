/*
 * Fills a scrolling list with one cell per achievement, in GetSorted order. On the first enable
 * the cells are built and placed; on later enables the same cells are only refilled through
 * UpdateCells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Achievements : Popup
{
    public AchievementsCell cell_prefab;
    public AchievementsCell[] cells;
    public Scrollbar scrollBar;
    public RectTransform content;

    public void OnEnable()
    {
        int count = Achievements.Instance.all.Count;
        List<Achievement> sorted = Achievements.Instance.GetSorted();

        // An empty cells array marks the first enable; once filled, the array is reused on later
        // enables.
        if (cells.Length == 0)
        {
            cells = new AchievementsCell[Achievements.Instance.all.Count];
            // Index 0 is skipped because the prefab, already in the list, serves as the first
            // cell. Rows sit 160 units apart: i = 1 lands at y = -240 and i = 2 at y = -400.
            for (int i = 1; i < count; i++)
            {
                GameObject cell = Instantiate(cell_prefab.gameObject, Vector3.zero, Quaternion.identity);
                Vector3 pos = new Vector3(217.5f, -160 * i - 80, 0);
                cell.transform.SetParent(content.transform, false);
                cell.transform.localPosition = pos;
                cell.transform.localScale = Vector3.one;
                Achievement ach = sorted[i];
                AchievementsCell cellScript = cell.GetComponent<AchievementsCell>();
                cells[i] = cellScript;
                cellScript.SetAchievement(ach);
            }

            cells[0] = cell_prefab;
            cell_prefab.SetAchievement(sorted[0]);
            // Content height is count times 160, and a scrollbar value of 1 shows the top of the
            // list.
            content.sizeDelta = new Vector2(0, count * 160);
            scrollBar.value = 1;

        }
        else
        {
            UpdateCells();
        }
    }

    public void UpdateCells()
    {
        int count = Achievements.Instance.all.Count;
        List<Achievement> sorted = Achievements.Instance.GetSorted();

        for (int i = 0; i < count; i++)
        {
            Achievement ach = sorted[i];
            cells[i].SetAchievement(ach);
        }
    }

}
