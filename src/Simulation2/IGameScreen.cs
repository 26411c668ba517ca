/*
 * Declares the members a screen implementation provides: setup and lifecycle calls, per-frame
 * HandleInput, Update and Draw, state toggles, and getters for position, heading, points, values
 * and text labels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Simulation2 {
  internal interface IGameScreen {
    /// <summary>
    /// Defaults written here apply to calls made through the interface, whatever defaults an
    /// implementation declares.
    /// </summary>
    void Configure(int mode, float value, bool flag = false);

    Vector3 GetPosition();

    float GetHeading();

    Vector3[] GetPoints();

    void Reset();

    void Start();

    bool IsValid(int index);

    void DrawTexture(Texture2D texture, int index);

    void Stop2();

    float GetElapsed();

    void Pause2();

    bool IsRunning();

    void Resume();

    int GetIndex(bool flag = false);

    void SetVolume(float volume);

    void SetSpeed(float speed);

    /// <summary>
    /// The five consecutive string text parameters share one type, so swapped arguments still
    /// compile.
    /// </summary>
    void LoadLevel(string path, string name, string[] names, string variant, float[] values, string text1, string text2, string text3, string text4, string text5, short number);

    void HandleInput(GameTime gameTime, KeyboardState keyboard, MouseState mouse, float delta);

    void SetVisible(bool visible);

    void SetEnabled(bool enabled);

    string GetTitle();

    void Initialize();

    void Update();

    void Draw();

    string GetName();

    void Unload();

    string FormatText(string text, bool flag, string suffix = "A");

    void SetActive(bool active);

    string GetDescription();

    void Refresh();

    bool CanAccept(ushort id);

    string GetLabel();

    void Clear();

    float[] GetValues();
  }
}
