// Stand-in for the BloomFilter of the MonoGame bloom sample (Kosmonaut's "Bloom"), which ships an HLSL
// effect that cannot be compiled here. Same members the game calls; the bloom is built from MonoGame's
// built-in SpriteBatch and blend states: bright-pass by subtractive blending, a downscaled render target
// chain with tent filtering, horizontal streaks and an additive upscale weighted by the preset.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

internal class BloomFilter
{
    public enum BloomPresets
    {
        Wide,
        Focussed,
        Small,
        SuperWide,
        Cheap,
        One
    }

    private const int MipCount = 5;

    private static readonly BlendState SubtractBlend = new BlendState
    {
        ColorBlendFunction = BlendFunction.ReverseSubtract,
        ColorSourceBlend = Blend.One,
        ColorDestinationBlend = Blend.One,
        AlphaBlendFunction = BlendFunction.Add,
        AlphaSourceBlend = Blend.Zero,
        AlphaDestinationBlend = Blend.One
    };

    private static readonly BlendState AddBlend = new BlendState
    {
        ColorBlendFunction = BlendFunction.Add,
        ColorSourceBlend = Blend.One,
        ColorDestinationBlend = Blend.One,
        AlphaBlendFunction = BlendFunction.Add,
        AlphaSourceBlend = Blend.One,
        AlphaDestinationBlend = Blend.One
    };

    private GraphicsDevice device;
    private SpriteBatch spriteBatch;
    private Texture2D white;
    private RenderTarget2D[] mips = new RenderTarget2D[MipCount];
    private RenderTarget2D[] scratch = new RenderTarget2D[MipCount];
    private float[] mipStrengths = new float[MipCount];
    private SurfaceFormat format;
    private int width;
    private int height;
    private BloomPresets preset;

    public float BloomStrengthMultiplier = 1f;
    public float BloomStreakLength = 1f;
    public float BloomThreshold = 0.8f;
    public bool BloomUseLuminance = true;
    private int BloomDownsamplePasses = MipCount;

    public BloomPresets BloomPreset
    {
        get { return preset; }
        set
        {
            preset = value;
            switch (value)
            {
                case BloomPresets.Wide: SetStrengths(0.5f, 1f, 2f, 1f, 2f); BloomDownsamplePasses = 5; break;
                case BloomPresets.SuperWide: SetStrengths(0.9f, 1f, 1f, 2f, 6f); BloomDownsamplePasses = 5; break;
                case BloomPresets.Focussed: SetStrengths(0.8f, 1f, 1f, 1f, 2f); BloomDownsamplePasses = 5; break;
                case BloomPresets.Small: SetStrengths(0.8f, 1f, 1f, 1f, 1f); BloomDownsamplePasses = 5; break;
                case BloomPresets.Cheap: SetStrengths(0.8f, 2f, 0f, 0f, 0f); BloomDownsamplePasses = 2; break;
                default: SetStrengths(4f, 0f, 0f, 0f, 0f); BloomDownsamplePasses = 1; break;
            }
        }
    }

    public void Load(GraphicsDevice graphicsDevice, ContentManager content, int renderWidth, int renderHeight, SurfaceFormat renderTargetFormat, JalnoNex.QuadRenderer quadRenderer)
    {
        device = graphicsDevice;
        format = renderTargetFormat;
        spriteBatch = new SpriteBatch(graphicsDevice);
        white = new Texture2D(graphicsDevice, 1, 1);
        white.SetData(new[] { Color.White });
        Resize(renderWidth, renderHeight);
        BloomPreset = BloomPresets.Wide;
    }

    public Texture2D Draw(Texture2D inputTexture, int renderWidth, int renderHeight)
    {
        if (renderWidth != width || renderHeight != height)
            Resize(renderWidth, renderHeight);
        int passes = MathHelper.Clamp(BloomDownsamplePasses, 1, MipCount);

        device.SetRenderTarget(mips[0]);
        device.Clear(Color.Black);
        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
        spriteBatch.Draw(inputTexture, mips[0].Bounds, Color.White);
        spriteBatch.End();
        spriteBatch.Begin(SpriteSortMode.Immediate, SubtractBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
        spriteBatch.Draw(white, mips[0].Bounds, ThresholdColor());
        spriteBatch.End();

        float gain = 1f / Math.Max(0.05f, 1f - BloomThreshold);
        device.SetRenderTarget(scratch[0]);
        device.Clear(Color.Black);
        DrawScaled(mips[0], scratch[0].Bounds, gain, Vector2.Zero);

        for (int i = 1; i < passes; i++)
        {
            device.SetRenderTarget(mips[i]);
            device.Clear(Color.Black);
            TentFilter(scratch[i - 1], mips[i].Bounds);
            device.SetRenderTarget(scratch[i]);
            device.Clear(Color.Black);
            Streak(mips[i], scratch[i].Bounds);
        }

        device.SetRenderTarget(mips[0]);
        device.Clear(Color.Black);
        for (int i = 0; i < passes; i++)
        {
            float strength = mipStrengths[i] * BloomStrengthMultiplier / passes;
            if (strength > 0f)
                DrawScaled(scratch[i], mips[0].Bounds, strength, Vector2.Zero);
        }
        device.SetRenderTarget(null);
        return mips[0];
    }

    private void SetStrengths(float s0, float s1, float s2, float s3, float s4)
    {
        mipStrengths[0] = s0;
        mipStrengths[1] = s1;
        mipStrengths[2] = s2;
        mipStrengths[3] = s3;
        mipStrengths[4] = s4;
    }

    private Color ThresholdColor()
    {
        float t = MathHelper.Clamp(BloomThreshold, 0f, 1f);
        if (!BloomUseLuminance)
            return new Color(t, t, t);
        return new Color(LuminanceThreshold(t, 0.2126f), LuminanceThreshold(t, 0.7152f), LuminanceThreshold(t, 0.0722f));
    }

    private static float LuminanceThreshold(float threshold, float weight)
    {
        return MathHelper.Clamp(threshold + (1f - threshold) * (1f - weight / 0.7152f), 0f, 1f);
    }

    private void Resize(int renderWidth, int renderHeight)
    {
        width = renderWidth;
        height = renderHeight;
        for (int i = 0; i < MipCount; i++)
        {
            mips[i]?.Dispose();
            scratch[i]?.Dispose();
            int w = Math.Max(1, renderWidth >> (i + 1));
            int h = Math.Max(1, renderHeight >> (i + 1));
            mips[i] = new RenderTarget2D(device, w, h, false, format, DepthFormat.None);
            scratch[i] = new RenderTarget2D(device, w, h, false, format, DepthFormat.None);
        }
    }

    private void TentFilter(Texture2D source, Rectangle target)
    {
        DrawScaled(source, target, 0.25f, new Vector2(-0.5f, -0.5f));
        DrawScaled(source, target, 0.25f, new Vector2(0.5f, -0.5f));
        DrawScaled(source, target, 0.25f, new Vector2(-0.5f, 0.5f));
        DrawScaled(source, target, 0.25f, new Vector2(0.5f, 0.5f));
    }

    private void Streak(Texture2D source, Rectangle target)
    {
        int taps = Math.Max(1, (int)Math.Round(BloomStreakLength * 4f));
        float total = 1f;
        for (int i = 1; i <= taps; i++)
            total += 2f / (i + 1);
        DrawScaled(source, target, 1f / total, Vector2.Zero);
        for (int i = 1; i <= taps; i++)
        {
            float weight = 1f / (i + 1) / total;
            DrawScaled(source, target, weight, new Vector2(i, 0f));
            DrawScaled(source, target, weight, new Vector2(-i, 0f));
        }
    }

    private void DrawScaled(Texture2D source, Rectangle target, float amount, Vector2 offset)
    {
        spriteBatch.Begin(SpriteSortMode.Immediate, AddBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
        while (amount > 0.001f)
        {
            float step = Math.Min(1f, amount);
            spriteBatch.Draw(source, new Vector2(target.X + offset.X, target.Y + offset.Y), null, new Color(step, step, step, 1f), 0f, Vector2.Zero,
                new Vector2((float)target.Width / source.Width, (float)target.Height / source.Height), SpriteEffects.None, 0f);
            amount -= step;
        }
        spriteBatch.End();
    }
}
