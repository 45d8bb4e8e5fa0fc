// The host's part, done by hand since Unity is not here: builds a small scene with the stand-in,
// runs frames of 1/30 s until the application quits, and prints what the scene's components did.
using System;
using Dorretix;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public static class Program
{
    private const float kFrameTime = 1f / 30f;

    public static void Main()
    {
        // The manager wakes first, so the pools exist before the other components use them.
        var manager = new GameObject("Manager");
        manager.AddComponent<PoolManager>();
        manager.AddComponent<DorretixManager>();
        manager.AddComponent<TimeManager>();

        var character = new GameObject("Character");
        var renderer = character.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

        var timeline = new TimelineAsset();
        var fadeClip = timeline.CreateTrack<FadeEventTrack>().CreateClip<FadeEventClip>();
        fadeClip.start = 0;
        fadeClip.duration = 1;
        var fade = (FadeEventClip)fadeClip.asset;
        fade.InitialAlpha = 1f;
        fade.TargetAlpha = 0f;
        fade.Target.exposedName = "Target";

        var director = character.AddComponent<PlayableDirector>();
        director.playableAsset = timeline;
        director.SetReferenceValue("Target", renderer);
        character.AddComponent<StopEngineOnTimelineEnd>();
        director.Play();

        bool quit = false;
        Application.quitting += () => quit = true;
        int frame = 0;
        while (!quit)
        {
            Engine.Step(kFrameTime);
            frame++;
            if (frame == 1 || frame % 5 == 0)
            {
                Print(frame, renderer);
            }
        }
        Console.Write("Application quit. Last values: ");
        Print(frame, renderer);
    }

    private static void Print(int frame, Renderer renderer)
    {
        var block = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(block);
        Console.WriteLine($"frame {frame,3}  time {Time.time:F3} s  _Alpha {block.GetFloat(Shader.PropertyToID("_Alpha")):F3}");
    }
}
