/*
 * Keeps a rolling history of float samples as GraphDots and draws them with one texture and color,
 * offset by pos; Add feeds samples, and DrawDots or DrawLeader renders them.
 */
using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace AnotherLevel
{
    class Graph
    {
        Texture2D dotTexture;
        List<GraphDots> dots = new List<GraphDots>();
        Color drawColor;
        public Vector2 pos;
        /// <summary>
        /// Grows by one on every Add and is never reset, so dots keep increasing indices after old
        /// ones are dropped.
        /// </summary>
        int startPos;

        //Initial values. Call Add() to add more
        public Graph(Texture2D tex, Color color)
        {
            dotTexture = tex;
            pos = new Vector2(0, 690);
            drawColor = color;
        }

        public void Add(float value)
        {
            dots.Add(new GraphDots(value, startPos));
            startPos++;
            // Keeps at most 690 dots; adding the 691st removes the oldest.
            if (dots.Count > 690)
            {
                dots.RemoveAt(0);
            }
        }

        //Draws all dots
        public void DrawDots(SpriteBatch sb)
        {
            foreach (GraphDots gd in dots)
            {
                // Each dot becomes a strip 272 pixels wide and 1 tall, ending at the dot's x.
                sb.Draw(dotTexture, new Rectangle((int)(gd.pos + pos).X - 272, (int)(gd.pos + pos).Y, 272, 1), drawColor);
            }
        }

        //Draws the last three dots. Call only if DrawDots() is not called.
        public void DrawLeader(SpriteBatch sb)
        {
            // Needs at least three dots; with fewer, the List indexer throws
            // ArgumentOutOfRangeException.
            sb.Draw(dotTexture, dots[dots.Count - 1].pos + pos, drawColor);
            sb.Draw(dotTexture, dots[dots.Count - 2].pos + pos, drawColor);
            sb.Draw(dotTexture, dots[dots.Count - 3].pos + pos, drawColor);
        }
    }
}
