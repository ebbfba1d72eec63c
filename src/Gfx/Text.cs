using System.Collections.Generic;
using UnityEngine;
using Loading;
using Limbo;
using Math;
using Scene;
using Util;

namespace Gfx {

    /// <summary>
    /// Class which represents a text graphic.
    /// </summary>
    public class Text : Graphic {
        /// <summary>
        /// Word separators used for wrapping; newlines are kept inside words and handled by
        /// splitNewLines.
        /// </summary>
        private static readonly char[] EMPTY_SPACES = new[] {' ', '\t'};
        private static readonly char[] NEW_LINE = new[] { '\n' };
        /// <summary>
        /// The transform is scaled up three times while the font size is raised four times;
        /// setScale reapplies the 3x after the base scale.
        /// </summary>
        private static readonly float FONT_SCALE_MULTIPLIER = 3f;
        private static readonly float FONT_SIZE_MULTIPLIER = 4f;
        /// <summary>
        /// text_ is the raw text; textWrapped_ is what the TextMesh shows after wrapping.
        /// </summary>
        private string text_,
                       textWrapped_;
        private int lineCount_;
        /// <summary>
        /// maxWidth_ at or below zero turns wrapping off; the -1 passed by the shorter constructors
        /// has that effect.
        /// </summary>
        private float maxWidth_,
                       spaceWidth_;
        
        private TextMesh textMesh_; //a TextMesh stores the actual words of the text, its alignment etc


        /**
         * Constructor.
         * 
         * @param text text to be rendered
         * @param font font to be rendered with
         * @param fontSize font size
         * @param fontColor color of font
         */
        public Text(string text,
                    Font font,
                    int fontSize,
                    Color fontColor) : this(text, font, fontSize, fontColor, TextAlignment.Left) {}
        /**
         * Constructor.
         * 
         * @param text text to be rendered
         * @param font font to be rendered with
         * @param fontSize font size
         * @param fontColor color of font
         * @param alignment alignment of text
         */
        public Text(string text,
                    Font font,
                    int fontSize,
                    Color fontColor,
                    TextAlignment alignment) : this(text, font, fontSize, fontColor, alignment, -1) {}

        /**
         * Constructor
         * 
         * @param text text to be rendered
         * @param font font to be rendered with
         * @param size font size
         * @param color color of font
         * @param alignment alignment of text
         * @param maxWidth maximum width of graphic (in pixels)
         */
        public Text(string text,
                    Font font,
                    int fontSize,
                    Color fontColor,
                    TextAlignment alignment,
                    float maxWidth) {
            // Outside game mode nothing is built, and textMesh_ stays null.
            if (EditorUtilWrapper.IN_GAME_MODE) {

                this.text_ = text;
                textWrapped_ = text;
                this.maxWidth_ = maxWidth;

                var gameObj = new GameObject("Text_" + getFirstWord(text), 
                                                      typeof(MeshRenderer),
                                                      typeof(TextMesh));
                textMesh_ = gameObj.GetComponent<TextMesh>();

                gameObj.transform.localScale *= FONT_SCALE_MULTIPLIER;
                // Turned 180 degrees about X, presumably to suit a y-down camera; the scene's
                // camera setup should be checked before relying on it.
                gameObj.transform.Rotate(Vector3Util.UNIT_X, 180);

                textMesh_.font = font;
                textMesh_.fontSize = Mathf.FloorToInt(fontSize * FONT_SIZE_MULTIPLIER);
                textMesh_.color = fontColor;
                textMesh_.alignment = alignment;
                // measure width of a space
                spaceWidth_ = getSpaceWidth();

                var rend = gameObj.GetComponent<Renderer>();
                rend.material = font.material;

                if (alignment == TextAlignment.Center) {
                    textMesh_.anchor = TextAnchor.MiddleCenter;
                } else if (alignment == TextAlignment.Left) {
                    textMesh_.anchor = TextAnchor.MiddleLeft;
                } else {
                    textMesh_.anchor = TextAnchor.MiddleRight;
                }

                // Must run after the font, size and spaceWidth_ are set, since wrapping measures
                // rendered widths.
                updateText();

                setGameObject(gameObj);
            }
        }
        


        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="o">Text object to be copied from</param>
        public Text(Text o) : base(o) {
            text_ = o.text_;
            textWrapped_ = o.textWrapped_;
            lineCount_ = o.lineCount_;
            maxWidth_ = o.maxWidth_;
            spaceWidth_ = o.spaceWidth_;
            // Fetches the component from gameObj_ as set by the base copy constructor.
            textMesh_ = gameObj_.GetComponent<TextMesh>();
        }
        
        
        private string getFirstWord(string text) {
            // Used only in the GameObject name; text with no space returns the whole string.
            var splittedText = text.Split(' ');
            return splittedText[0];
        }


        

        /// <summary>
        /// Set the text to be rendered in this Text object.
        /// </summary>
        /// <param name="text">the text to be set to</param>
        public void setText(string text) {
            // Skips the costly re-wrap when the text is unchanged.
            if (text_ != text) {
                text_ = text;
                updateText();
            }
        }

        

        /// <summary>
        /// Set the font size of this Text object.
        /// </summary>
        /// <param name="fontSize">font size value to set</param>
        public void setFontSize(int fontSize) {
            int scaledFontSize = Mathf.FloorToInt(fontSize * FONT_SIZE_MULTIPLIER);
            if (scaledFontSize != textMesh_.fontSize) {
                textMesh_.fontSize = scaledFontSize;
                spaceWidth_ = getSpaceWidth();
                updateText();
            }
        }


	
        /**
         * Set the scale of this graphic object.
         * 
         * @param scale value to set
         */
        public override void setScale(Vector2 scale) {
            base.setScale(scale);
            // The base scale replaces the 3x font factor, so it is applied again; spacing and
            // wrapping are then measured anew because world widths change.
            gameObj_.transform.localScale = (gameObj_.transform.localScale * FONT_SCALE_MULTIPLIER);

            spaceWidth_ = getSpaceWidth();
            updateText();
        }
        
        
        

        protected override void SetAlphaToGameObject() {
            Color txtColor = textMesh_.color;
            txtColor.a = getAlpha();
            textMesh_.color = txtColor;
        }
        
        protected override void SetColorToGameObject(Color color) {
            textMesh_.color = color;
        }


        /// <summary>
        /// Copy this rendered text from this Text object.
        /// </summary>
        /// <returns>the text value of this Text object</returns>
        public string getText() {
            return text_;
        }


        /**
         * Copy this Text object's line count.
         * 
         * @return this Text object's line count
         */
        public int getLineCount() {
            return lineCount_;
        }
	
        /**
         * Copy this Text object's font.
         * 
         * @return this Text object's font
         */
        public Font getFont() {
            return textMesh_.font;
        }
        
        public Vector2 getTextCenterPos() {
            Renderer rend = gameObj_.GetComponent<Renderer>();
            return rend.bounds.center;
        }


        /// <summary>
        /// Update this Text object with the current text/font/orientation etc of this Text object.
        /// </summary>
        private void updateText() {
            // The bounds-based measuring needs the object active, so it is enabled for the wrap
            // and its earlier state restored after.
            bool activeSelf = textMesh_.gameObject.activeSelf;
            textMesh_.gameObject.SetActive(true);
            lineCount_ = 1;
            // Greedy word wrap: a word joins the current line when current width, plus a space,
            // plus its width fits in maxWidth_. A lone word wider than the limit still gets a line
            // of its own.
            if (maxWidth_ > 0)
            {
                textWrapped_ = string.Empty;
                List<string> splittedText = splitText();
                // The first word may contain hard newlines; all its pieces but the last become
                // whole lines and the last starts the open line.
                string newLine = splittedText[0];
                List<string> splittedNewLines = splitNewLines(newLine);
                int index = splittedNewLines.Count - 1;
                for (int i = 0; i < index; i++) {
                    string line = splittedNewLines[i];
                    addLine(line);
                }

                string oldLine = splittedNewLines[index];
                float oldWidth = getWordWidth(oldLine);
                int size = splittedText.Count;
                for (int i = 1; i < size; i++) {
                    newLine = splittedText[i];
                    splittedNewLines = splitNewLines(newLine);
                    // Below, index > 1 means this word contains hard newlines.
                    index = splittedNewLines.Count;
                    string word = splittedNewLines[0];
                    float wordWidth = getWordWidth(word);
                    float oldPlusNewWidth = oldWidth + spaceWidth_ + wordWidth;
                    if(index > 1) {
                        // Only the part before the first newline can join the open line; the
                        // middle pieces become lines by themselves and the last piece opens the
                        // next line.
                        if(oldPlusNewWidth <= maxWidth_) {
                            addLine(oldLine + ' ' + word);
                        } else {
                            addLine(oldLine);
                            addLine(word);
                        }

                        index--;
                        for (int j = 1; j < index; j++) {
                            word = splittedNewLines[j];
                            addLine(word);
                        }

                        oldLine = splittedNewLines[index];
                        oldWidth = getWordWidth(oldLine);
                    }
                    else if(oldPlusNewWidth <= maxWidth_) {
                        oldLine = oldLine + ' ' + word;
                        oldWidth = oldPlusNewWidth;
                    } else {
                        addLine(oldLine);
                        oldLine = word;
                        oldWidth = wordWidth;
                    }
                }
                
                addLine(oldLine);
            } else {
                textWrapped_ = text_;
            }

            // Overwrites the "x x" and word text left by the measuring calls.
            textMesh_.text = textWrapped_;
            textMesh_.gameObject.SetActive(activeSelf);
        }


        /// <summary>
        /// Add new line to this Text object.
        /// </summary>
        /// <param name="line">Text to add as a new line</param>
        private void addLine(string line) {
            // The first line adds no leading newline and no count, since lineCount_ starts at 1.
            if (textWrapped_.Length > 0) {
                textWrapped_ = textWrapped_ + '\n' + line;
                lineCount_++;
            } else {
                textWrapped_ = line;
            }
        }


        /// <summary>
        /// Split text into words.
        /// </summary>
        /// <returns>list of splittedWords, sliced string pieces of text</returns>
        private List<string> splitText() {
            // Consecutive spaces yield empty words; they measure 0 wide but still add a space's
            // width when joined.
            string[] splitteds = text_.Split(EMPTY_SPACES);
            List<string> splittedWords = new List<string>();
            foreach (var word in splitteds) {
                splittedWords.Add(word);
            }
            return splittedWords;
        }

        /// <summary>
        /// Split segment into different new lines.
        /// </summary>
        /// <param name="segment">Piece of text to be split by hard-lined new line</param>
        /// <returns>list of splitNewLines, array of sliced string pieces of text</returns>
        private List<string> splitNewLines(string segment) {
            string[] lines = segment.Split(NEW_LINE);
            List<string> splittedNewLines = new List<string>();
            foreach (var line in lines) {
                splittedNewLines.Add(line);
            }
            return splittedNewLines;
        }


        /// <summary>
        /// Get the worldspace width of a space.
        /// </summary>
        /// <returns>width of space (in worldspace)</returns>
        private float getSpaceWidth() {
            Renderer meshRend = textMesh_.GetComponent<Renderer>();

            // cant compute with white-spaces so I'll use x in order to be able to get the width of only one space
            textMesh_.text = "x x";
            float widthWithSpace = meshRend.bounds.size.x;

            textMesh_.text = "xx";
            float widthWithoutSpace = meshRend.bounds.size.x;
            return widthWithSpace - widthWithoutSpace;
        }


	    /// <summary>
	    /// Compute the width of the given word.
	    /// </summary>
	    /// <param name="word">piece of text to compute width with</param>
	    /// <returns>width of rendered text of the given piece</returns>
        private float getWordWidth(string word) {
            // Skips the mesh measurement for empty words, which would otherwise give a bogus
            // width.
            if (word == string.Empty) {
                return 0;
            }

            Renderer meshRend = textMesh_.GetComponent<Renderer>();
            // This call changes textMesh_.text; updateText sets the final text after all
            // measuring.
            textMesh_.text = word;
            float width = meshRend.bounds.size.x;
            return width;
        }
        

	
	    /// <summary>
	    /// Copy this Text object.
	    /// </summary>
	    /// <returns>deep copy of this Text object</returns>
	    public override System.Object Clone() {
		    return new Text(this);
	    }
    }


    /// <summary>
    /// Auto-aligns the texts within its rectangular area.
    /// With left-aligned X, the texts will
    /// have their left edges line up along a vertical line.  Alignment options:
    /// left, right, center.  All alignments are with respect to an X-axis only.
    /// In other words, they will all be aligned VERTICALLY (up and down), as
    /// if they were lined up horizontally.
    /// </summary>
    public class TextFieldAutoSize : CustomEnum<TextFieldAutoSize> {
	    public static readonly TextFieldAutoSize LEFT = new TextFieldAutoSize ("LEFT");
	    public static readonly TextFieldAutoSize RIGHT = new TextFieldAutoSize("RIGHT");
	    public static readonly TextFieldAutoSize CENTER = new TextFieldAutoSize("CENTER");

        public TextFieldAutoSize(string name) : base(name) {}
    }


    /// <summary>
    /// Represents a Text on the scene.
    /// </summary>
    public class TextSceneObject : SceneObject, IFadableObject, IFreeable {
	    private Text txt_;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="txt">graphic text to be associated with this scene object</param>
	    /// <param name="sceneType">type of scene this scene object belongs to</param>
	    /// <param name="pos">initial position of this scene object</param>
	    public TextSceneObject(Text txt, SceneType sceneType, Vector2 pos) : this(txt, sceneType, pos, ZGroup.DEFAULT, 0) {}
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="txt">graphic text to be associated with this scene object</param>
        /// <param name="sceneType">type of scene this scene object belongs to</param>
        /// <param name="pos">initial position of this scene object</param>
        /// <param name="zGroup">ZGroup this scene object belongs to</param> 
	    public TextSceneObject(Text txt, SceneType sceneType, Vector2 pos, ZGroup zGroup) : this(txt, sceneType, pos, zGroup, 0) {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="txt">graphic text to be associated with this scene object</param>
        /// <param name="sceneType">type of scene this scene object belongs to</param>
        /// <param name="pos">initial position of this scene object</param>
        /// <param name="zGroup">ZGroup this scene object belongs to</param>
        /// <param name="z">relative ordering from other objects within the same zGroup</param>
        public TextSceneObject(Text txt, SceneType sceneType, Vector2 pos, ZGroup zGroup, int z) : base(sceneType, zGroup, z) {
		    // Owns a clone, so changes through this object never reach the caller's Text.
		    txt_ = txt.Clone() as Text;
		    txt_.moveTo(pos);

		    // The scene object tracks the clone's GameObject rather than having its own.
		    setGameObjRef(txt_.gameObj_);
	    }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="txt">Graphic text to be associated with this scene object.</param>
        /// <param name="sceneType">type of scene this scene object belongs to</param>
        public TextSceneObject(Text txt, SceneType sceneType) : this(txt, sceneType, ZGroup.DEFAULT, 0) {}
        /**
         * Constructor.
         * 
         * @param txt graphic text to be associated with this scene object
         * @param type type of scene this scene object belongs to
         * @param zGroup ZGroup this scene object belongs to
         */
	    public TextSceneObject(Text txt, SceneType sceneType, ZGroup zGroup) : this(txt, sceneType, zGroup, 0) {}
        

        /**
         * Constructor.
         * 
         * @param txt graphic text to be associated with this scene object
         * @param type type of scene this scene object belongs to
         * @param zGroup ZGroup this scene object belongs to
         * @param z relative ordering from other objects within the same zGroup
         */
        public TextSceneObject(Text txt, SceneType sceneType, ZGroup zGroup, int z) : base(sceneType, zGroup, z) {
		    // This overload does not move the clone, so it keeps the source Text's position.
		    txt_ = txt.Clone() as Text;

		    setGameObjRef(txt_.gameObj_);
	    }
	    
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="o">a TextSceneObject object to be copied from</param>
	    public TextSceneObject(TextSceneObject o) : this(o.txt_, o.getSceneType(), o.getZGroup(), o.getZIndex()) {}


        /// <summary>
        /// Get the width of this Text scene object.
        /// </summary>
        /// <returns>this scene object's width</returns>
	    public float width_ {
		    get { return txt_.width_; }
	    }
	    
	    /// <summary>
	    /// Get the height of this Text scene object.
	    /// </summary>
	    /// <returns>this scene object's height</returns>
	    public float height_ {
		    get { return txt_.height_; }
	    }


        /// <summary>
        /// Set the text of this TextSceneObject.
        /// </summary>
        /// <param name="text">the text to be set to</param>
        public void setText(string text) {
            txt_.setText(text);
        }

        /// <summary>
        /// Get the text of this TextSceneObject
        /// </summary>
        /// <returns></returns>
        public string getText() {
            return txt_.getText();
        }

        /// <summary>
        /// Set the font size of this TextSceneObject.
        /// </summary>
        /// <param name="fontSize">the font size value to set</param>
        public void setFontSize(int fontSize) {
            txt_.setFontSize(fontSize);
        }
        
        /// <summary>
        /// Set the color of this TextSceneObject.
        /// </summary>
        /// <param name="fontColor">the color to set this TextSceneObject to</param>
        public void setColor(Color fontColor) {
            txt_.setColor(fontColor);
        }

        /// <summary>
        /// Set the alpha of this TextSceneObject.
        /// </summary>
        /// <param name="alpha">the alpha value to set this TextSceneObject to</param>
        public void setAlpha(float alpha) {
            txt_.setAlpha(alpha);
        }

        /// <summary>
        /// Get the alpha of this TextSceneObject.
        /// </summary>
        /// <returns>this TextSceneObject's alpha</returns> 
        public float getAlpha() {
            return txt_.getAlpha();
        }

        /// <summary>
        /// Set the scale of this TextSceneObject.
        /// </summary>
        /// <param name="scale">the scale of this TextSceneObject to be set to</param>
        public void setScale(float scale) {
            txt_.setScale(scale);
        }

        /// <summary>
        /// Get the scale of this TextSceneObject.
        /// </summary>
        /// <returns>this TextSceneObject's scale</returns> 
        public Vector2 getScale() {
            return txt_.getScale();
        }
	
        /// <summary>
        /// Get the orientation of this TextSceneObject.
        /// </summary>
        /// <returns>this TextSceneObject's orientation</returns>
        public float getOrientation() {
            return txt_.getOrientation();
        }

        /// <summary>
        /// Set the orientation of this TextSceneObject.
        /// </summary>
        /// <param name="angleDeg">The angle in degrees of the orientation to set this TextSceneObject to</param>
        public void setOrientation(float angleDeg) {
            txt_.setOrientation(angleDeg);
        }
        
        /// <summary>
        /// Move this TextSceneObject by the given distance.
        /// </summary>
        /// <param name="dist">the distance to move this TextSceneObject by</param>
        public void move(Vector2 dist) {
            txt_.move(dist);
        }
	
        /// <summary>
        /// Move to the given position.
        /// </summary>
        /// <param name="pos">the position to move this TextSceneObject to</param>
        public void moveTo(Vector2 pos) {
            txt_.moveTo(pos);
        }
	
        /// <summary>
        /// Get the position of this TextSceneObject.
        /// </summary>
        /// <returns>this TextSceneObject's position</returns>
        public Vector2 getPosition() {
            return txt_.getPosition();
        }

        /// <summary>
        /// Get the center position of this TextSceneObject.
        /// </summary>
        /// <returns>this TextSceneObject's center position</returns>
        public Vector2 getTextCenterPos() {
            return txt_.getTextCenterPos();
        }

        /// <summary>
        /// Add an event listener to this TextSceneObject.
        /// </summary>
        /// <param name="callback">the callback to the event listener - a function that takes in a GraphicEventType and a bool</param>
        /// <param name="eventType">the type of event</param>
        public void addEventListener(System.Action<GraphicEventType,bool> callback, GraphicEventType eventType) {
            txt_.addEventListener(callback, eventType);
        }

        /// <summary>
        /// Remove an event listener from this TextSceneObject.
        /// </summary>
        /// <param name="callback">the callback to the event listener - a function that takes in a GraphicEventType and a bool</param>
        /// <param name="eventType">the type of event</param>
        public void removeEventListener(System.Action<GraphicEventType,bool> callback, GraphicEventType eventType) {
            txt_.removeEventListener(callback, eventType);
        }

        /// <summary>
        /// Does nothing - the TextMesh is rendered by the main camera.
        /// </summary>
        /// <param name="offsetX">the x offset</param>
        /// <param name="offsetY">the y offset</param>
        public override void render(int offsetX, int offsetY)
        {
        }
	
        /// <summary>
        /// Copy this TextSceneObject.
        /// </summary>
        /// <returns>a deep copy of this TextSceneObject</returns>
	    public override System.Object Clone() {
		    return new TextSceneObject(this);
	    }
	
        /// <summary>
        /// Free this TextSceneObject.
        /// </summary>
        public override void free() {
            // Frees the owned Text clone after the base scene object.
            base.free();
            txt_.free();
        }
    }
}
