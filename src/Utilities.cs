/*
 * Collects static helpers used across the UI. They split a packed 0xRRGGBB integer into channels,
 * parse an ampersand-separated query string, and test the device generation against a list of
 * models excluded from effects. They also turn a Unix timestamp into a relative English phrase and
 * lay out up to two labels and a sprite in a horizontal row. The methods share no state, and none
 * of them read the designed resolution fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
public class Utilities
{
    /* 解像度の設定はゲームごとに */
    public static int designedWidth = 640;
    public static int designedHeight = 960;

    public static RGB GetRGB(int colorInHex)
    {
        /* Hexcode to RGB */
        RGB colorRGB;

        // Masks then shifts each byte; for 0x3366CC this gives R 51, G 102 and B 204, and any bits
        // above the low 24 are discarded.
        colorRGB.R = (colorInHex & 0xff0000) >> 16;

        colorRGB.G = (colorInHex & 0x00ff00) >> 8;

        colorRGB.B = colorInHex & 0x0000ff;

        return colorRGB;
    }

    public static Dictionary<string, string> GetDictionaryFromQueryString(string sParams)
    {
        // Each pair is split on '=' and its first two parts become key and value, so "a=1&b=2"
        // yields a→1 and b→2.
        string[] queryElements = sParams.Split('&');
        Dictionary<string, string> result = new Dictionary<string, string>();

        foreach (string qElement in queryElements)
        {
            string[] element = qElement.Split('=');

            result.Add(element[0], element[1]);
        }

        return result;
    }


    //
    // FilterOption Support
    //
    public static bool IsFXSupported()
    {
        // Returns true for every generation not listed, so newer or unlisted models count as
        // supported.
        if (
        iPhone.generation != iPhoneGeneration.iPad1Gen
        && (int)iPhone.generation != 10002 // iPadUnknown
        && iPhone.generation != iPhoneGeneration.iPhone
        && iPhone.generation != iPhoneGeneration.iPhone3G
        && iPhone.generation != iPhoneGeneration.iPhone3GS
        && iPhone.generation != iPhoneGeneration.iPhone4
        && iPhone.generation != iPhoneGeneration.iPodTouch1Gen
        && iPhone.generation != iPhoneGeneration.iPodTouch2Gen
        && iPhone.generation != iPhoneGeneration.iPodTouch3Gen
        && iPhone.generation != iPhoneGeneration.iPodTouch4Gen)
        {
            return true;
        }
        return false;
    }

    public static string FormattedTimeSince(long timestamp, bool isExpiredTime)
    {
        System.DateTime dt1 = EvbeDor.EvbeDorUtilities.ConvertFromUnixTimestamp(timestamp);
        DateTime dt2 = DateTime.UtcNow;
        
        // Truncates to whole seconds; a future timestamp gives a negative difference, which the
        // sign flip below turns positive when isExpiredTime is set.
        long diff = (long)((dt2 - dt1).TotalSeconds);
        string append = isExpiredTime ? " later" : " ago";
        if (isExpiredTime)
        {
            diff *= -1;
        }
        
        long seconds = diff;
        string str = String.Empty;
        
        // Branches are checked from the smallest unit up, and the count is integer-divided by that
        // branch's unit. For example, 3,000,000 seconds in the month branch becomes 3,000,000 /
        // 2,592,000 = 1 and reads "1 month ago". A count of 1 or less stays singular.
        if (seconds < BH6Constants.MINUTE_IN_SECONDS)
        {
            if (seconds == 0)
            {
                str = "Just now";
            }
            else
            {
                str = seconds + " second" + (seconds <= 1 ? String.Empty : "s") + append;
            }
        }
        else if (seconds < BH6Constants.HOUR_IN_SECONDS)
        {
            seconds /= BH6Constants.MINUTE_IN_SECONDS;
            str = seconds + " minute" + (seconds <= 1 ? String.Empty : "s") + append;
        }
        else if (seconds < BH6Constants.DAY_IN_SECONDS)
        {
            seconds /= BH6Constants.HOUR_IN_SECONDS;
            str = seconds + " hour" + (seconds <= 1 ? String.Empty : "s") + append;
        }
        else if (seconds < BH6Constants.WEEK_IN_SECONDS)
        {
            seconds /= BH6Constants.DAY_IN_SECONDS;
            str = seconds + " day" + (seconds <= 1 ? String.Empty : "s") + append;
        }
        else if (seconds < 60 * 60 * 24 * 30)
        {
            seconds /= BH6Constants.WEEK_IN_SECONDS;
            str = seconds + " week" + (seconds <= 1 ? String.Empty : "s") + append;
        }
        else if (seconds < 60 * 60 * 24 * 30 * 6)
        {
            seconds /= 60 * 60 * 24 * 30;
            str = seconds + " month" + (seconds <= 1 ? String.Empty : "s") + append;
        }
        else
        {     
            // From six 30-day months on, the timestamp's own date is shown instead, with no "ago"
            // or "later" suffix.
            str = dt1.ToString("dd/MM/yyyy");
        }
        
        return str;
    }
    
    /// <summary>
    /// Label widths are each label's printed text width times its x scale, and the sprite's x scale
    /// stands for its width. Spacing is added only before label2 and is not part of the total used
    /// for centring.
    /// </summary>
    public static void CenterUI(GameObject background, GameObject label1Obj, GameObject spriteObj, GameObject label2Obj, float spacing = 5f, bool centerOnScreen = true)
    {
        float bgXScale = 0;
        float spriteXScale = 0;
        float label1Size = 0;
        float label2Size = 0;
        if (label1Obj != null)
        {
            UILabel label1 = label1Obj.GetComponent<UILabel>();
            label1Size = (label1.font.CalculatePrintedSize(label1.text ,true,UIFont.SymbolStyle.None).x * label1Obj.transform.localScale.x);
        }
        
        if (background != null)
        {
            bgXScale = background.transform.localScale.x;
        }
        
        if (label2Obj != null)
        {
            UILabel label2 = label2Obj.GetComponent<UILabel>();
            label2Size = (label2.font.CalculatePrintedSize(label2.text ,true,UIFont.SymbolStyle.None).x * label2Obj.transform.localScale.x);
        }
        
        if (spriteObj != null)
        {
            spriteXScale = spriteObj.transform.localScale.x;
        }
        
        float totalSize = label1Size + label2Size + spriteXScale;
        float offset = 0f;
        
        if (centerOnScreen)
        {
            offset = -(totalSize / 2);
        }
        else
        {
            // When not centring on screen, the background's x scale is included, shifting the row
            // left by half the background width as well.
            offset = -(totalSize + bgXScale) / 2;
        }
        
        
        if (label1Obj != null)
        {
            label1Obj.transform.localPosition = new Vector3(offset, label1Obj.transform.localPosition.y, label1Obj.transform.localPosition.z);
        }
        
        if (spriteObj != null)
        {
            // The sprite sits right after label1's printed width, or at the start offset when
            // there is no label1.
            spriteObj.transform.localPosition = (label1Obj != null) ? new Vector3(label1Obj.transform.localPosition.x + label1Size, spriteObj.transform.localPosition.y, spriteObj.transform.localPosition.z) : new Vector3(offset, spriteObj.transform.localPosition.y, spriteObj.transform.localPosition.z);
        }
        
        if (label2Obj != null)
        {
            // For example, centred with label1 100, sprite 20, label2 50 and spacing 5, the total
            // is 170 and the offset -85. That puts label1 at -85, the sprite at 15 and label2 at
            // -85+100+20+5 = 40. Label2 moves only if label1 or the sprite exists.
            if (label1Obj != null)
            {
                label2Obj.transform.localPosition = new Vector3(label1Obj.transform.localPosition.x + label1Size + spriteXScale + spacing, label2Obj.transform.localPosition.y, label2Obj.transform.localPosition.z);
            }
            else if (spriteObj != null)
            {
                label2Obj.transform.localPosition = new Vector3(spriteObj.transform.localPosition.x + spriteXScale + spacing, label2Obj.transform.localPosition.y, label2Obj.transform.localPosition.z);
            }
        }
    }
}
