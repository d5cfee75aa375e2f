/*
 * Drives background music from game events. Callers register tracks with AddMusic and queue timed
 * DynamicMusicEvents with AddEvent, then call Update each frame with the elapsed time. Update
 * starts a random track when none is playing, ages and drops expired events, and fades the current
 * track up while a Damaged event is live and down otherwise. FadeIn, FadeOut and FadeTo share the
 * fade fields. Only Update advances them.
 */
namespace MidBossClassic.Music
{
    using System;
    using System.Collections.Generic;

    public class DynamicMusicEvent
    {
        public MusicEvent Type;
        public long TimeOut;
        public long Elapsed;
        public bool Done;

        public DynamicMusicEvent(MusicEvent eventType, double timeOut)
        {
            this.Type = eventType;
            // Seconds are scaled by 1000, so 15 becomes 15000. The elapsed values passed to Update
            // must be in that same thousandths unit for the timeout to mean seconds.
            this.TimeOut = (long)(timeOut * 1000);
        }

        public void Update(long elapsed)
        {
            this.Elapsed += elapsed;
            // Done stays true once set. Elapsed keeps growing if Update is called again.
            if (this.Elapsed >= TimeOut)
            {
                this.Done = true;
            }
        }
    }

    public class EventDamage : DynamicMusicEvent
    {
        public EventDamage(double timeOut=15)
            : base(eventType: MusicEvent.Damaged, timeOut: timeOut) {}
    }

    public class MusicHandler
    {
        public const long FadeInDefault  = 500;
        public const long FadeOutDefault = 3000;
        
        public IGameProvider Provider;
        public IMusic Current;

        public bool Fading;
        /// <summary>
        /// CurFadeVolume starts at 0, so music is silent until a Damaged event triggers a fade in.
        /// </summary>
        public long FadeTimeOut = FadeInDefault;
        public long FadeTime;
        public double FadeTarget = 1.0;
        public double FadeFrom;
        public double CurFadeVolume;

        public List<DynamicMusicEvent> Events;
        public List<IMusic> Music;

        public MusicHandler(IGameProvider provider)
        {
            this.Provider = provider;
            this.Events = new List<DynamicMusicEvent>();
            this.Music = new List<IMusic>();
        }

        public void AddEvent(DynamicMusicEvent _event)
        {
            for (int i = 0; i < Events.Count; i++)
            {
                var evt = Events[i];

                // A same-type event is replaced only when the new one outlasts the old one's
                // remaining time. An old 15000 timeout with 10000 elapsed has 5000 left, so a
                // fresh 15000 replaces it. Otherwise the new event is appended, so several events
                // of one type can coexist.
                if (evt.Type == _event.Type && _event.TimeOut > (evt.TimeOut - evt.Elapsed))
                {
                    Events[i] = _event;
                    return;
                }
            }

            Events.Add(_event);
        }

        public void AddMusic(IMusic music)
        {
            if (!Music.Contains(music))
            {
                Music.Add(music);
            }
        }

        public void PlayRandom()
        {
            // Only reached from Update after the Music.Count == 0 check, so the list is never
            // empty here.
            var song = Music[Rng.RandInt(0, Music.Count - 1)];
            Current = song;

            song.SetVolume(1, CurFadeVolume);
            song.Play();
        }

        public void Update(long elapsed)
        {
            if (Music.Count == 0)
                return;

            if (Current == null || Current.Stopped)
            {
                PlayRandom();
            }

            bool damageFade = true;
            // The loop walks backwards so RemoveAt(i) does not shift entries it has not yet
            // visited.
            for (int i = Events.Count-1; i >= 0; i--)
            {
                DynamicMusicEvent evt = Events[i];

                // Presence is checked before the event ages, so an event expiring this frame still
                // counts for this frame's fade choice.
                if (evt.Type == MusicEvent.Damaged)
                    damageFade = false;

                evt.Update(elapsed);

                if (evt.Done)
                {
                    Events.RemoveAt(i);
                }
            }

            if (damageFade)
            {
                FadeOut();
            }
            else
            {
                FadeIn();
            }

            if (Fading)
            {
                FadeTime += elapsed;
                // alpha runs from 0 to 1 over FadeTimeOut. A zero-length fade jumps straight to
                // the target.
                double alpha = FadeTimeOut > 0 ? Math.Min(1.0, (double)FadeTime / FadeTimeOut) : 1.0;
                CurFadeVolume = Lerp(FadeFrom, FadeTarget, alpha);

                if (Current != null)
                {
                    Current.SetVolume(0, 1);
                    Current.SetVolume(1, CurFadeVolume);
                }

                if (FadeTime >= FadeTimeOut)
                {
                    Fading = false;
                    return;
                }
            }
            else if (Current != null)
            {
                Current.SetVolume(0, 1);
                Current.SetVolume(1, CurFadeVolume);
            }
        }

        public void FadeIn()
        {
            if (CurFadeVolume >= 1.0)
            {
                Fading = false;
                return;
            }

            // FadeIn runs every Update while damage is live. Without this early return, each call
            // would reset FadeTime and the fade would never advance.
            if (Fading && FadeTarget == 1.0)
                return;

            FadeTo(1.0, FadeInDefault);
        }

        public void FadeOut()
        {
            if (CurFadeVolume <= 0.0)
            {
                Fading = false;
                return;
            }

            if (Fading && FadeTarget == 0.0)
                return;

            FadeTo(0.0, FadeOutDefault);
        }

        public void FadeTo(double volume, long fadeTime)
        {
            FadeTime = 0;
            Fading = true;
            FadeFrom = CurFadeVolume;
            FadeTarget = volume;
            // Duration scales with the distance still to cover. Fading in from 0.4 with
            // FadeInDefault 500 takes 0.6 * 500 = 300, while a full fade out from 1.0 takes 3000.
            FadeTimeOut = (long)(Math.Abs(FadeFrom - volume) * fadeTime);
        }

        public static double Lerp(double from, double to, double alpha)
        {
            return from + (to - from) * alpha;
        }
    }
}
