/*
 * Builds cutscene steps as iterators of CutsceneInstruccion values and groups them in a Timeline.
 * Each step does its work only when first advanced, yields WaitForFrame while it needs more
 * frames, and ends by yielding Stop. Timeline's Add overloads allow collection-initializer syntax,
 * and Pop hands the steps over once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Main.Engine;

namespace Main
{
    public static class Cutscenes
    {
        /// <summary>
        /// Adds the frame's DeltaTime on each step until the total reaches seconds; 0.5 s at 0.25 s
        /// per frame yields WaitForFrame twice and then Stop, and zero or negative seconds yield
        /// Stop at once.
        /// </summary>
        public static IEnumerator<CutsceneInstruccion> Wait(double seconds)
        {
            double timer = 0;
            while (timer < seconds)
            {
                timer += MainGame.DeltaTime;
                yield return CutsceneInstruccion.WaitForFrame;
            }
            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// The scene change happens on the first MoveNext, not when the iterator is created.
        /// </summary>
        public static IEnumerator<CutsceneInstruccion> ChangeScene<T>() where T : IScene, new()
        {
            MainGame.ChangeScene<T>();
            yield return CutsceneInstruccion.Stop;
        }

        public static IEnumerator<CutsceneInstruccion> QueueAction(Action action)
        {
            action?.Invoke();
            yield return CutsceneInstruccion.Stop;
        }

        /// <summary>
        /// The function's result is discarded, and a null delegate is skipped.
        /// </summary>
        public static IEnumerator<CutsceneInstruccion> QueueAction<T>(Func<T> action)
        {
            action?.Invoke();
            yield return CutsceneInstruccion.Stop;
        }
    }

    public class Timeline : IEnumerable<IEnumerator<CutsceneInstruccion>>
    {
        private List<IEnumerator<CutsceneInstruccion>> enumerators;

        public Timeline()
        {
            enumerators = new List<IEnumerator<CutsceneInstruccion>>();
        }

        public void Add(double wait)
        {
            enumerators.Add(Cutscenes.Wait(wait));
        }

        public void Add(Action action)
        {
            enumerators.Add(Cutscenes.QueueAction(action));
        }

        public void Add<T>(Func<T> action)
        {
            enumerators.Add(Cutscenes.QueueAction<T>(action));
        }

        public void Add(IEnumerator<CutsceneInstruccion> enumerator)
        {
            enumerators.Add(enumerator);
        }

        /// <summary>
        /// The list is set to null after copying, so any later Add, Pop or enumeration on this
        /// Timeline throws.
        /// </summary>
        public IEnumerator<CutsceneInstruccion>[] Pop()
        {
            IEnumerator<CutsceneInstruccion>[] r = enumerators.ToArray();
            enumerators.Clear();
            enumerators = null;
            return r;
        }

        public IEnumerator<IEnumerator<CutsceneInstruccion>> GetEnumerator()
        {
            return enumerators.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return enumerators.GetEnumerator();
        }
    }

}
