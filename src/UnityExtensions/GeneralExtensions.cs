/*
 * Static extension helpers for a Unity game that uses NGUI widgets. They tint and enable buttons,
 * format numbers with thousands separators, and turn caret-separated text into rows and then JSON
 * object strings. They also set localized label text and rescale it to fit, toggle particle
 * effects and place icon sprites around label text. Parse's table is the input GetJsonFromTable
 * expects. Both SetLocalizedText variants end in ConstraintSize, and both best-fit variants end in
 * BestFitSize. The drop and count-up methods are iterators that advance one step per yielded
 * frame, so they need a coroutine runner to drive them.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityExtensions
{
	public static class GeneralExtensions
	{
		/// <summary>
		/// Items are tested in enumeration order, and enumeration stops at the first match, so
		/// later items are never read. With no match it returns false and first is
		/// default(TSource): null for reference types, zero for numbers.
		/// </summary>
		public static bool TryGetFirst<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, out TSource first)
        {
            foreach (TSource e in source)
            {
                if (predicate(e))
                {
                    first = e;
                    return true;
                }
            }
            first = default(TSource);
            return false;
        }
		
        /// <summary>
        /// An on or off colour equal to new Color(), which is also the parameter default, is
        /// replaced by white (on) or gray (off).
        /// </summary>
        public static void SetButtonToggle(this UIButton targetbtn, bool isToggleOn, bool isChangeColor = true, Color toggleOnColor = new Color(), Color toggleOffColor = new Color())
        {
            if (toggleOnColor == new Color()) toggleOnColor = Color.white;
            if (toggleOffColor == new Color()) toggleOffColor = Color.gray;
            // When isChangeColor is false the button is left untouched. SetButtonEnable still sets
            // isEnabled in that case.
            if (!isChangeColor) return;
            if (isToggleOn)
            {
                // defaultColor and hover get the same value, so hovering shows no colour change.
                targetbtn.defaultColor = toggleOnColor;
                targetbtn.hover = toggleOnColor;
            }
            else
            {
                targetbtn.defaultColor = toggleOffColor;
                targetbtn.hover = toggleOffColor;
            }
            targetbtn.UpdateColor(isToggleOn, true);
        }

        /// <summary>
        /// Uses the same colour rule as SetButtonToggle, but isEnabled is assigned whether or not
        /// the colours change.
        /// </summary>
        public static void SetButtonEnable(this UIButton targetbtn, bool isEnable, bool isChangeColor = true, Color toggleOnColor = new Color(), Color toggleOffColor = new Color())
        {
            if (toggleOnColor == new Color()) toggleOnColor = Color.white;
            if (toggleOffColor == new Color()) toggleOffColor = Color.gray;
            if (isChangeColor)
            {
                if (isEnable)
                {
                    targetbtn.defaultColor = toggleOnColor;
                    targetbtn.hover = toggleOnColor;
                }
                else
                {
                    targetbtn.defaultColor = toggleOffColor;
                    targetbtn.hover = toggleOffColor;
                }
                targetbtn.UpdateColor(isEnable, true);
            }
            targetbtn.isEnabled = isEnable;
        }

        /// <summary>
        /// Switches the collider and the UIImageButton component on or off, then picks the sprite
        /// name. A non-empty targetSpriteName is used for both states. When it is empty, the
        /// enabled state uses the button's normalSprite and the disabled state its pressedSprite.
        /// Without a UIImageButton, both fall back to the sprite's current name, so the name stays
        /// the same.
        /// </summary>
        public static void SetButtonEnable(this GameObject buttonObject, bool enable, string targetSpriteName = "", bool greyOut = false)
        {
            if (buttonObject == null) return;
            Collider collider = buttonObject.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = enable;
            }
            string enableSpriteName = targetSpriteName;
            string disableSpriteName = targetSpriteName;
            UIImageButton button = buttonObject.GetComponent<UIImageButton>();
            if (button != null)
            {
                button.enabled = enable;
                if (enableSpriteName == string.Empty)  enableSpriteName = button.normalSprite;
                if (disableSpriteName == string.Empty) disableSpriteName = button.pressedSprite;
            }
            // GetComponentInChildren also checks the object itself, and only the first UISprite
            // found is changed.
            UISprite sprite = buttonObject.GetComponentInChildren<UISprite>();
            if (sprite != null)
            {
                if (enableSpriteName == string.Empty)  enableSpriteName = sprite.spriteName;
                if (disableSpriteName == string.Empty) disableSpriteName = sprite.spriteName;
				
				
				sprite.spriteName = enable ? enableSpriteName : disableSpriteName;
				// A disabled sprite is tinted grey only when greyOut is true. An enabled sprite is
				// always reset to white.
				sprite.color = enable ? Color.white : greyOut ? Color.grey : Color.white;
				// The enabled and disabled sprites can be different images, so the size is reset
				// to the new sprite's own dimensions.
				sprite.MakePixelPerfect();
            }
        }

        /// <summary>
        /// hoverSprite copies normalSprite, so hovering shows no change. The visible sprite is
        /// switched to the normal image right away.
        /// </summary>
        public static void SetImageButton(this GameObject buttonObject, string normalSprite, string pressedSprite)
        {
            if (buttonObject == null) return;
            UIImageButton button = buttonObject.GetComponent<UIImageButton>();
            if (button == null) return;
            button.normalSprite = normalSprite;
            button.hoverSprite  = normalSprite;
            button.pressedSprite = pressedSprite;
        
            UISprite sprite = buttonObject.GetComponentInChildren<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = normalSprite;
            }
        }

        public static void SetButtonColor(this GameObject buttonObject, Color color)
        {
            if (buttonObject == null) return;
            UISprite sprite = buttonObject.GetComponentInChildren<UISprite>();
            if (sprite != null)
            {
                sprite.color = color;
            }
        }

        /// <summary>
        /// Mirrors the widget horizontally by negating its x scale. Calling it twice restores the
        /// original.
        /// </summary>
        public static void FlipWidget(this UIWidget widget)
        {
            if (widget == null) return;
            widget.transform.localScale = new Vector3(-widget.transform.localScale.x, widget.transform.localScale.y, widget.transform.localScale.z);
        }

        /// <summary>
        /// The en-US "C0" format gives, for example, "$1,234,567", and Remove(0,1) drops the
        /// leading currency symbol, leaving "1,234,567". Negative numbers return "Invalid" instead.
        /// Convert.ToInt64 throws for values it cannot convert.
        /// </summary>
        public static string Format(this object number)
        {
            long n = Convert.ToInt64(number);
            if (n < 0)
            {
                return "Invalid";
            }
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            return String.Format(cultureInfo.NumberFormat, "{0:C0}" , n).Remove(0,1);
        }

        /// <summary>
        /// Removes commas before parsing, so "1,234,567" becomes 1234567. int.Parse throws on other
        /// non-digit text, including Format's "Invalid", and on values beyond the int range.
        /// </summary>
        public static int UnFormat(this object number) 
        {
            string nstr = Convert.ToString(number);
            nstr = nstr.Replace(",",string.Empty);
            return int.Parse(nstr);
        }
        
        /// <summary>
        /// Splits the text into rows on '\n' and into cells on '^'. Empty rows are skipped, but
        /// count still advances, so logged line numbers match 1-based lines in the text. A row
        /// whose cell count differs from the first row's is logged but still added. A trailing '\r'
        /// stays in the last cell, so a row holding only "\r" is not empty and is kept.
        /// </summary>
        public static List<List<string>> Parse(this string csvContent)
        {
            List<List<string>> table = new List<List<string>>();
            string[] rows = csvContent.Split('\n');
            int count = 1;
            // The expected column count comes from the first line, even if that line is empty.
            int columnCount = rows[0].Split('^').Length;

            foreach (string row in rows)
            {
                if (row != string.Empty) 
                {
                    string[] cells = row.Split('^');
                    List<string> cols = cells.ToList();
                    table.Add(cols);
                    if (cells.Length!= columnCount)
                    {
                        Debug.LogError("Something wrong with MTF at line: " + count + " columnCount: " + cells.Length + "/" + columnCount);
                    }
                }
                count++;
            }
            return table;
        }

        /// <summary>
        /// Row 0 is the header that supplies the keys. Each later row becomes one JSON object built
        /// from columns startColume onward. Values are inserted raw, without quoting or escaping,
        /// so text values must already carry their quotes in the table. A row with fewer cells than
        /// the header simply yields fewer pairs.
        /// </summary>
        public static List<string> GetJsonFromTable(this List<List<string>> table, int startColume)
        {
            List<string> jsons = new List<string>();
            for (int i = 1; i < table.Count; i++)
            {
                string json = "{}";
                for (int j = startColume; j < table[i].Count; j++)
                {
                    string key = table[0][j].Replace("\r", string.Empty);
                    string val = table[i][j].Replace("\r", string.Empty);
                    // Each pair is inserted right after "{", so pairs come out in reverse column
                    // order. For a: 1 and b: 2, "{}" first becomes {"a":1}, then inserting
                    // "\"b\":2," at index 1 gives {"b":2,"a":1}.
                    string s = "\"" + key + "\":" + val;
                    if (json.Equals("{}"))
                    {
                        json = json.Insert(1, s);   
                    }
                    else 
                    {
                        json = json.Insert(1, s + ",");   
                    }
                }
                jsons.Add(json);
            }
            return jsons;
        } 
        
        /// <summary>
        /// Creates a fresh material with the "Unlit/Transparent Colored" shader on every call and
        /// gives it the texture, instead of editing the widget's existing material.
        /// </summary>
        public static void SetTexture(this UITexture texture, Texture targetTex, bool pixelPerfect = false)
        {
            if (texture == null) return;
            Material newMat = new Material(Shader.Find("Unlit/Transparent Colored"));
            newMat.mainTexture = targetTex;
            texture.material = newMat;
            if (pixelPerfect) texture.MakePixelPerfect();
        }
        
        /// <summary>
        /// The text is Text.Get(labelKey), passed through string.Format only when at least one
        /// param is given. BestFitSize then scales the label to fill its lineWidth, with the scale
        /// capped by maxHeight when that is positive.
        /// </summary>
        public static void SetLocalizedTextBestFit(this UILabel label, string labelKey, float maxHeight = 0, params object[] param)
		{
			if (label == null) return;
	        if (param == null || param.Count() == 0)
	        {
	            label.text = Text.Get(labelKey);
	        }
	        else
	        {
	            label.text = string.Format(Text.Get(labelKey), param);
	        }
	        
	        BestFitSize(label, maxHeight);
        }
        
        /// <summary>
        /// Applies the same key, cap and arguments to every UILabel on the object and below it.
        /// </summary>
        public static void SetLocalizedTextBestFit(this GameObject label, string labelKey, float maxHeight = 0, params object[] param)
        {
            if (label == null) return;
            UILabel[] labels = label.GetComponentsInChildren<UILabel>();

            if (labels != null)
            {
                foreach (UILabel l in labels)
                {
                    SetLocalizedTextBestFit(l, labelKey, maxHeight, param);
                }
            }
        }
        
        /// <summary>
        /// Sets the text the same way as SetLocalizedTextBestFit, but ConstraintSize only shrinks
        /// overflowing text and never enlarges it. It is skipped when autoConstraint is false.
        /// </summary>
        public static void SetLocalizedText(this UILabel label, string labelKey, bool autoConstraint = true, params object[] param)
		{
			if (label == null) return;
	        if ( param == null || param.Count() == 0)
	        {
	            label.text = Text.Get(labelKey);
	        }
	        else
	        {
	            label.text = string.Format(Text.Get(labelKey), param);
	        }
	        if(autoConstraint)           
	        	ConstraintSize(label);
        }
        
        public static void SetLocalizedText(this GameObject label, string labelKey, bool autoConstraint = true, params object[] param)
        {
            if (label == null) return;
            UILabel[] labels = label.GetComponentsInChildren<UILabel>();

            if (labels != null)
            {
                foreach (UILabel l in labels)
                {
                    SetLocalizedText(l, labelKey, autoConstraint, param);
                }
            }
        }

        /// <summary>
        /// Measures the text in font units and multiplies by the x scale, giving the width as it
        /// appears under the label's parent.
        /// </summary>
        public static float GetLabelWidth(this UILabel label)
        {
            float width = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None).x;
            return width * label.transform.localScale.x;
        }

        public static float GetLabelHeight(this UILabel label)
        {
            float height = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None).y;
            return height * label.transform.localScale.y;
        }

        /// <summary>
        /// Passes mimWidth to every UILabel found. numLines stays 0, so only each label's own
        /// maxLineCount can widen the limit.
        /// </summary>
        public static void ConstraintSize(this GameObject label, int mimWidth = 0)
        {
            if (label == null) return;
            UILabel[] labels = label.GetComponentsInChildren<UILabel>();
            if (labels != null)
            {
                foreach (UILabel l in labels)
                {
                    ConstraintSize(l, mimWidth);
                }
            }
        }
		
		/// <summary>
		/// If the x scale is below mimWidth, both x and y scale are raised to mimWidth, so it works
		/// as a minimum scale. The width limit is lineWidth times maxLineCount, or times numLines
		/// when maxLineCount is 0. For example, lineWidth 200 with 2 lines gives a limit of 400.
		/// </summary>
		public static void ConstraintSize(this UILabel label, int mimWidth = 0, int numLines = 0)
        {
            if (label == null) return;
            if (label.transform.localScale.x < mimWidth)
            {
                label.transform.localScale = new Vector3(mimWidth, mimWidth, label.transform.localScale.z);
            }

            float textWidth = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None).x;
            float labelWidth = label.GetLabelWidth();
            int maxWidth = label.lineWidth;
            int lineCount = label.maxLineCount == 0 ? numLines : label.maxLineCount;
            if(lineCount > 0)
            	maxWidth *= lineCount;
            if (maxWidth == 0)
            {
                D.Warn("This label cannot be constrainted.");
                return;
            }

			// The new scale is computed from the unscaled text width, so the result fills the
			// limit exactly. For example, textWidth 20 at scale 25 is 500 wide, over a limit of
			// 400, so the scale becomes 400 / 20 = 20.
			if (labelWidth > maxWidth)
			{
				float scale = maxWidth / textWidth;
				label.transform.localScale = new Vector3(scale, scale, label.transform.localScale.z);
			}
        }
		

        /// <summary>
        /// Sets a uniform scale so the unscaled text width fills lineWidth exactly, which can
        /// shrink or enlarge the label. maxHeight caps the scale factor itself. For example,
        /// lineWidth 300 and textWidth 10 give 30, and a maxHeight of 24 lowers that to 24.
        /// </summary>
        public static void BestFitSize(this UILabel label, float maxHeight)
        {
            if (label == null) return;
            
            float textWidth = label.font.CalculatePrintedSize(label.text, true, UIFont.SymbolStyle.None).x;
            int maxWidth = label.lineWidth;

            if (maxWidth == 0)
            {
                D.Warn("This label cannot be best fitted.");
                return;
            }
            
            //scaleup
            float scaleUp = maxWidth / textWidth;
            if (maxHeight > 0 && scaleUp > maxHeight)
            {
                scaleUp = maxHeight;
            }

            label.transform.localScale = new Vector3(scaleUp, scaleUp, label.transform.localScale.z);
        }
        
        /// <summary>
        /// depth is applied only when positive, so the default 0 keeps the sprite's current depth.
        /// </summary>
        public static void SetSprite(this UISprite sprite, string spriteName, bool pixelPerfect = true, int depth = 0)
        {
            if (sprite == null) return;
            sprite.spriteName = spriteName;
            if (pixelPerfect) sprite.MakePixelPerfect();
            if (depth > 0) sprite.depth = depth;
        }

        /// <summary>
        /// Does nothing for an object that is inactive itself. It does act on every ParticleSystem
        /// below the object.
        /// </summary>
        public static void SetParticleEnable(this GameObject particleObject, bool setEnable, bool offImmediately = true)
        {
            if (particleObject == null || !particleObject.activeSelf) return;
            ParticleSystem[] ps = particleObject.GetComponentsInChildren<ParticleSystem>();
            if (ps == null || ps.Length == 0) return;
            foreach (ParticleSystem p in ps) 
            {
                p.enableEmission = setEnable;
                // Enabling shows the renderer and restarts from empty with Clear then Play.
                // Disabling with offImmediately hides the renderer, so live particles vanish at
                // once. Without it, only emission stops and existing particles play out.
                if (setEnable == true || offImmediately) {
                    p.renderer.enabled = setEnable;
                    if (setEnable == true) 
                    {
                        p.Clear();
                        p.Play();
                    }
                }
            }
        }

        /// <summary>
        /// The legacy-emitter version reads only components on the object itself, not its children.
        /// Enabling clears old particles but calls no Play.
        /// </summary>
        public static void SetParticleEmitterEnable(this GameObject particleObject, bool setEnable, bool offImmediately = true)
        {
            if (particleObject == null || !particleObject.activeSelf) return;
            ParticleEmitter[] pe = particleObject.GetComponents<ParticleEmitter>();
            if (pe == null || pe.Length == 0) return;
            foreach (ParticleEmitter p in pe) 
            {
                p.emit = setEnable;
                if (setEnable == true || offImmediately) {
                    p.renderer.enabled = setEnable;
                    if (setEnable == true) p.ClearParticles();
                }
            }
        }
        
        /// <summary>
        /// Needs child objects named "0" to "6" with UISprite components and a child "text" with a
        /// UILabel. All seven icons are hidden first. Angle brackets are removed, so "&lt;L1&gt;"
        /// and "L1" both count as icon tokens. Each token is replaced by the replacement text and,
        /// for up to two wrapped lines, every icon that falls on the current line is placed at the
        /// end of the text before it.
        /// </summary>
        public static void FormatMultipleLine(this GameObject parentObject, string description, string replacement, GalnovoAction UpdateIcon)
        {
            const int icon_max_line = 2;
            for (int i = 0; i < 7; i++)
            {
                parentObject.transform.FindChild(i.ToString()).gameObject.GetComponent<UISprite>().enabled = false;
            }

            UILabel dialogLabel = parentObject.transform.FindChild("text").gameObject.GetComponent<UILabel>();
            description = description.Replace("<", string.Empty);
            description = description.Replace(">", string.Empty);
            Regex iconRegex = new Regex(@"[LM]\d");

            MatchCollection iconMatchCollection = iconRegex.Matches(description);

            description = iconRegex.Replace(description, replacement);
            dialogLabel.text = description;
            int iconIndex = 0;
            int oldWordLength = 0;
            for (int i = 0; i < icon_max_line; i++)
            {
                // With a limit of one line, WrapText returns only the part of the remaining text
                // that fits on the current line. lineWidth is divided by the x scale so wrapping
                // uses the same unscaled units as CalculatePrintedSize below.
                string str = dialogLabel.font.WrapText(description, dialogLabel.lineWidth / dialogLabel.transform.localScale.x , 1);
                // Match indexes refer to the text before replacement. Each earlier icon shifts
                // them by replacement.Length minus the token length, and subtracting oldWordLength
                // makes the index relative to the current line. For "Use L1 now M2" with a
                // three-space replacement, M2 at 11 becomes 11 + 1 = 12 in the replaced text.
                for (; iconIndex < iconMatchCollection.Count && iconMatchCollection[iconIndex].Index + iconIndex * (replacement.Length - iconMatchCollection[iconIndex].Length) - oldWordLength < str.Length; iconIndex++)
                {
                    UpdateIcon.InvokeEvent(iconIndex, iconMatchCollection[iconIndex].Value);
                    Vector2 stringLength = dialogLabel.font.CalculatePrintedSize(str.Substring(0, iconMatchCollection[iconIndex].Index + iconIndex * (replacement.Length - iconMatchCollection[iconIndex].Length) - oldWordLength), true, UIFont.SymbolStyle.None);
                    GameObject iconObject = parentObject.transform.FindChild(iconIndex.ToString()).gameObject;
                    // x is the scaled width of the preceding text plus half the icon's x scale. y
                    // drops by half the icon height plus one label line height (y scale) for each
                    // line index i.
                    iconObject.transform.localPosition = new Vector3(stringLength.x * dialogLabel.transform.localScale.x + iconObject.transform.localScale.x / 2, -iconObject.transform.localScale.y / 2 - i * dialogLabel.transform.localScale.y, -10f);
                    iconObject.GetComponent<UISprite>().enabled = true;
                    
                }
                // Holds the length of the line just used. With at most two lines, that equals all
                // the text before the second line.
                oldWordLength = str.Length;
                description = description.Substring(str.Length);
            }
        }
        
        /// <summary>
        /// Tokens of L, M or W followed by a digit are removed entirely. Any icons are then laid
        /// out in one row under the text instead of inline. The label is reset to the origin and
        /// measured, then moved up so that text plus icon row span height = text height + iconSize
        /// around the parent's origin.
        /// </summary>
        public static void FormatMultipleLineEx(this GameObject parentObject, string description, float iconSize, float interval, GalnovoAction UpdateIcon)
        {

            for (int i = 0; i < 7; i++)
            {
                parentObject.transform.FindChild(i.ToString()).gameObject.GetComponent<UISprite>().enabled = false;
            }

            UILabel dialogLabel = parentObject.transform.FindChild("text").gameObject.GetComponent<UILabel>();
            description = description.Replace("<", string.Empty);
            description = description.Replace(">", string.Empty);
            Regex iconRegex = new Regex(@"[LMW]\d");

            MatchCollection iconMatchCollection = iconRegex.Matches(description);

            description = iconRegex.Replace(description, string.Empty);
            dialogLabel.transform.localPosition = Vector3.zero;
            dialogLabel.text = description;
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(parentObject.transform, dialogLabel.transform);

            if (iconMatchCollection.Count > 0)
            {
                // For a text height of 40 and iconSize 20, height is 60, and up = 0 - 30 + 10 =
                // -20 is the y of the icon row's centre.
                float height = bound.extents.y*2 + iconSize;
                float up = dialogLabel.transform.localPosition.y - height/2 + iconSize/2;
                dialogLabel.transform.localPosition = new Vector3(dialogLabel.transform.localPosition.x, dialogLabel.transform.localPosition.y + height/2 - dialogLabel.transform.localScale.y/2, dialogLabel.transform.localPosition.z);

                int iconIndex = 0;
                float position = 0;
                for (; iconIndex < iconMatchCollection.Count; iconIndex++ )
                {
                    UpdateIcon.InvokeEvent(iconIndex, iconMatchCollection[iconIndex].Value);
                    GameObject iconObject = parentObject.transform.FindChild(iconIndex.ToString()).gameObject;
                    // Because of this reset, the x term read on the next line is 0, so each icon's
                    // x depends only on its own scale and the running offset.
                    iconObject.transform.localPosition = Vector3.zero;
                    iconObject.transform.localPosition = new Vector3(iconObject.transform.localScale.x/2 + iconObject.transform.localPosition.x + position, up, -10f);
                    iconObject.GetComponent<UISprite>().enabled = true;
                    // Each icon moves the next one along by iconSize + interval. With 20 and 5,
                    // the offsets are 0, 25, 50 and so on.
                    position += iconSize + interval;
                }
            }
        }  
        
        /// <summary>
        /// Throws obj up to peakY and lets it fall to groundY in world space, moving at constant
        /// speedX and speedZ. The starting vertical speed is sqrt(2·a·(peakY − startY)), which
        /// reaches exactly peakY. For example, a = 10 and a rise of 5 give 10.
        /// </summary>
        public static IEnumerator SingleDrop2D(this GameObject obj, float absAcceleration, float peakY, float speedX, float speedZ, float groundY)
        {
            float startPosY = obj.transform.position.y;
            float speedY = Mathf.Sqrt(2 * absAcceleration * (peakY - startPosY));
            float deltaDistY = peakY;
            do
            {
                
                float time = Time.deltaTime;
                // Distance covered this frame under constant deceleration: v·dt − a·dt²/2. The
                // velocity is reduced after the move.
                deltaDistY = speedY * time - absAcceleration * time * time / 2;
                // The step that would pass the ground is shortened to land exactly on groundY,
                // which also ends the loop.
                if (obj.transform.position.y + deltaDistY <= groundY)
                {
                    deltaDistY = groundY - obj.transform.position.y;
                }
                obj.transform.Translate(speedX * time, deltaDistY, speedZ * time, Space.World);
                speedY -= absAcceleration * time;
                yield return null;
            }while(obj.transform.position.y>groundY);
            yield break;
        }
        
        /// <summary>
        /// Same motion as SingleDrop2D, but it reads and moves localPosition, so peakY and groundY
        /// are in the parent's space.
        /// </summary>
        public static IEnumerator SingleDrop2DLocal(this GameObject obj, float absAcceleration, float peakY, float speedX, float speedZ, float groundY)
        {
            float startPosY = obj.transform.localPosition.y;
            float speedY = Mathf.Sqrt(2 * absAcceleration * (peakY - startPosY));
            float deltaDistY = peakY;
            do
            {
                
                float time = Time.deltaTime;
                deltaDistY = speedY * time - absAcceleration * time * time / 2;
                if (obj.transform.localPosition.y + deltaDistY <= groundY)
                {
                    deltaDistY = groundY - obj.transform.localPosition.y;
                }
                obj.transform.localPosition += new Vector3(speedX * time, deltaDistY, speedZ * time);
                speedY -= absAcceleration * time;
                yield return null;
            }while(obj.transform.localPosition.y>groundY);
            yield break;
        }
        
        /// <summary>
        /// Lines up the children named "0" to childCount − 1 in a row, separated by interval and
        /// aligned to pivot around the parent's origin. The total width is the sum of the child
        /// widths plus (n − 1) intervals. For widths 40, 60 and 40 with interval 10, that is 160,
        /// and Center starts at −80.
        /// </summary>
        public static void FormatLine(this GameObject parentObject, UIWidget.Pivot pivot, float interval)
        {
            if (parentObject == null) return;
            int childCount = parentObject.transform.childCount;
            float width = (childCount - 1) * interval;
            for (int i = 0; i < childCount; i++)
            {
                width += NGUIMath.CalculateRelativeWidgetBounds(parentObject.transform, parentObject.transform.Find(i.ToString()), true).extents.x * 2;
            }

            float left = 0;
            // Pivots not listed here leave left at 0, the same as Left.
            switch (pivot)
            {
                    case UIWidget.Pivot.Left:
                    left = 0;
                    break;
                    case UIWidget.Pivot.Right:
                    left = -width;
                    break;
                    case UIWidget.Pivot.Center:
                    left = -width/2;
                    break;
            }

            for (int i = 0; i < childCount; i++)
            {
                Transform target = parentObject.transform.Find(i.ToString());
                float position = 0;
                float widgetWidth = NGUIMath.CalculateRelativeWidgetBounds(parentObject.transform, parentObject.transform.Find(i.ToString())).extents.x * 2;

                UIWidget.Pivot targetChildPivot = target.gameObject.GetComponent<UIWidget>().pivot;
                // The x value goes where the child's own pivot sits: a left pivot at the slot's
                // left edge, a right pivot at its right edge, and centred pivots at its middle.
                switch (targetChildPivot)
                {
                    case UIWidget.Pivot.Left:
                    case UIWidget.Pivot.BottomLeft:
                    case UIWidget.Pivot.TopLeft:
                            position = left;
                            break;
                    case UIWidget.Pivot.Right:
                    case UIWidget.Pivot.BottomRight:
                    case UIWidget.Pivot.TopRight:
                            position = left + widgetWidth;
                            break;
                    case UIWidget.Pivot.Center:
                    case UIWidget.Pivot.Top:
                    case UIWidget.Pivot.Bottom:
                            position = left + widgetWidth/2;
                            break;
                }
                target.localPosition = new Vector3(position, target.localPosition.y, target.localPosition.z);
                left += widgetWidth + interval;
            }
        }

        /// <summary>
        /// Counts the label from fromAmount to targetAmount, one step per frame. Each step is
        /// speed·deltaTime cut to an int and clamped to at least 1 in the direction of travel. For
        /// example, 0 to 10 over 1 s at 60 fps gives steps of 0.17, which clamp to 1, so the count
        /// takes 10 frames rather than one second. When the two amounts are equal, the label is
        /// left untouched.
        /// </summary>
        public static IEnumerator LerpNumber(this UILabel label, int fromAmount, int targetAmount, float duration = 1f)
        {
            if (fromAmount == targetAmount)
            {
                yield break;
            }
                
            bool isDone = false;
            int diff = (targetAmount - fromAmount);
            float speed = diff / duration;
            int current = fromAmount;

            while (!isDone)
            {
                int delta = 0;
                if (targetAmount > fromAmount)
                {
                    delta = (int)Mathf.Clamp(speed * Time.deltaTime, 1, 2147483647);
                }
                else
                {
                    delta = (int)Mathf.Clamp(speed * Time.deltaTime, -2147483648, -1);
                }

                current += delta;
                isDone = targetAmount > fromAmount ?
                (current >= targetAmount)
                        : (current <= targetAmount);

                // Overshooting values are never shown: the loop exits and the label is set to
                // exactly targetAmount, grouped with "#,0".
                if (isDone)
                {
                    break;
                }

                label.text = string.Format("{0:#,0}", current);

                yield return null;
            }
            
            label.text = string.Format("{0:#,0}", targetAmount);
        }
	}
}
