using System.Collections.Generic;
using UnityEngine;

public class CalendarController : MonoBehaviour
{
    // The month's daily skins, by day.
    public List<Skin> Skins;

    public Skin GetUnlockedSkin()
    {
        int day = System.DateTime.Today.Day - 1;
        return day < Skins.Count ? Skins[day] : null;
    }
}
