/*
 * Slices sprite sheets into per-frame PNG files when the component starts. For every texture in
 * spritesToCut, ReadAnimationData loads a same-named text file of frame records and turns it into
 * JSON. Start then copies each frame's rectangle onto a transparent canvas of textureSize, offset
 * from the canvas centre, and SaveTextureFile writes the result out under the sheet name plus the
 * frame index.
 */
using System.IO;
using UnityEngine;

public class CuterEngine : MonoBehaviour
{
    /// <summary>
    /// Sheets to slice; each texture's name also picks its data file and output names, and the
    /// texture must be readable for GetPixels.
    /// </summary>
    public Texture2D[] spritesToCut;
    /// <summary>
    /// Size in pixels of every output canvas; x and y are truncated to int when used, and must be
    /// large enough to hold each frame at its offset.
    /// </summary>
    public Vector2 textureSize;

    void Start()
    {
        // One transparent white pixel per canvas pixel, built once and reused to clear every new
        // canvas; a 256x128 size gives 32768 entries.
        Color[] sourceSpritetransparentColorsMatrix = new Color[(int)(textureSize.x * textureSize.y)];

        for(int i = 0; i< sourceSpritetransparentColorsMatrix.Length; i++)
        {
            sourceSpritetransparentColorsMatrix[i] = new Color32(255, 255, 255, 0);
        }

        for (int i = 0; i < spritesToCut.Length; i++)
        {
            // Each element of this record list is one frame with w, h, x, y, ox and oy.
            LitJson.JsonData dataAnim = ReadAnimationData("Assets/Tools/SpriteCuter/AnimationData/"+spritesToCut[i].name);

            for (int j = 0; j < dataAnim.Count; j++)
            {
                int width = int.Parse(dataAnim[j]["w"].ToString());
                int height = int.Parse(dataAnim[j]["h"].ToString());
                int x = int.Parse(dataAnim[j]["x"].ToString());
                // Frame data counts y down from the sheet's top while GetPixels counts from the
                // bottom, so the row is flipped: on a 512-high sheet, y 10 and height 50 give 512
                // - 10 - 50 = 452.
                int y = -int.Parse(dataAnim[j]["y"].ToString()) + (spritesToCut[i].height - height);
                int ox = int.Parse(dataAnim[j]["ox"].ToString());
                int oy = int.Parse(dataAnim[j]["oy"].ToString());

                

                // With a 128-high canvas, height 50 and oy -60, oy becomes -10 and realOy below is
                // 64 + 10 = 74, the bottom row where the frame is pasted.
                oy = (height)  +  (oy);

                // ox shifts the frame from the canvas centre: a 256-wide canvas and ox -20 put its
                // left edge at column 108.
                int realOx = ((int)textureSize.x / 2) + ox;
                int realOy = ((int)textureSize.y / 2) - (oy);

                // A fresh canvas per frame is cleared to transparent first, so the second
                // SetPixels leaves everything outside the frame rectangle transparent.
                Texture2D sampleAnimation = new Texture2D((int)textureSize.x, (int)textureSize.y);
                sampleAnimation.SetPixels(sourceSpritetransparentColorsMatrix);
                sampleAnimation.Apply();

                Debug.Log(spritesToCut[i].name);
                Color[] cutPixels = spritesToCut[i].GetPixels(x, y, width, height);
                sampleAnimation.SetPixels(realOx, realOy, width, height, cutPixels);
                sampleAnimation.Apply();

                
                // The frame index follows the sheet name directly, e.g. run0.png, run1.png;
                // FileMode.Create overwrites an existing file.
                SaveTextureFile(sampleAnimation, "Assets/Tools/SpriteCuter/AnimationCuts/" + spritesToCut[i].name + j.ToString() + ".png");
            }
        }

        Debug.Log("Finish CUT");
    }

    /// <summary>
    /// Encodes the texture as PNG and writes it to the path, creating or overwriting the file; the
    /// folder must already exist, and the same texture is returned.
    /// </summary>
    private static Texture2D SaveTextureFile(Texture2D incomingTexture, string incomingDataPath)
    {
        FileStream newpng = new FileStream(incomingDataPath, FileMode.Create);
        BinaryWriter newpngwriter = new BinaryWriter(newpng);
        newpngwriter.Write(incomingTexture.EncodeToPNG());
        newpngwriter.Close();
        newpng.Close();
        Debug.Log("Complete");
        return incomingTexture;
    }
    /// <summary>
    /// Reads loadFileName plus .txt, quotes its bare keys so LitJson can parse the text, and
    /// returns the parsed tree; Start expects its root to be an array of frame objects.
    /// </summary>
    private LitJson.JsonData ReadAnimationData(string loadFileName)
    {
        StreamReader readFile = new StreamReader(loadFileName + ".txt");
        string data = string.Empty;

        while (!readFile.EndOfStream)
        {
            // Lines are joined with no separator, so a key or value split across lines is glued
            // back together.
            data += readFile.ReadLine();
        }

        readFile.Close();

        // Order matters: ox and oy are quoted first because their x and y are not followed by a
        // colon, so the later x: and y: replacements leave them alone; done the other way, ox:
        // would become o"x": and never match.
        data = data.Replace("ox", "\"ox\"");
        data = data.Replace("oy", "\"oy\"");
        data = data.Replace("x:", "\"x\":");
        data = data.Replace("y:", "\"y\":");
        data = data.Replace("w:", "\"w\":");
        data = data.Replace("h:", "\"h\":");
        // Drops every .5, so x:12.5 parses as 12; int.Parse in Start would throw on 12.5.
        data = data.Replace(".5", string.Empty);
        Debug.Log(data);
        return LitJson.JsonMapper.ToObject(data);
    }
}
