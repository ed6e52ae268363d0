/*
 * Turns the current state of the scene into text on each call by walking every active root object
 * depth first. Sprites build up on one line until a text ends it, and a text equal to the previous
 * one is skipped. When the walk reaches the game grid, it replaces the grid's sprite listing with
 * the character map from Map. Looping music is gathered during the walk, and the engine's list of
 * played sounds is printed and then cleared, so each render reports only the sounds played since
 * the one before.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A plain text stand-in for the renderer. In hierarchy order it writes the text of each active
/// Text and TextMesh, and each active Image's and SpriteRenderer's sprite as [name]; sprites run
/// on one line until a text ends it. The game grid is drawn as a map, one character a tile, from
/// its renderers' sprites, rotations and positions; then the music playing and the sounds played.
/// </summary>
public static class TextScreen
{
    /// <summary>Road shapes by exits (1 north, 2 east, 4 south, 8 west).</summary>
    const string RoadChars = "o╵╶└╷│┌├╴┘─┴┐┤┬┼";

    public static string Render(Scene _scene)
    {
        StringBuilder _screen = new StringBuilder();
        List<string> _line = new List<string>();
        List<string> _music = new List<string>();
        string _lastText = null;

        void EndLine()
        {
            if (_line.Count > 0)
                _screen.AppendLine(string.Join(" ", _line));
            _line.Clear();
        }

        void AddText(string _text)
        {
            // Only a text equal to the last one emitted is dropped, so the same text in two places
            // with another text between them is printed twice.
            if (string.IsNullOrEmpty(_text) || _text == _lastText)
                return;
            _line.Add(_text);
            _lastText = _text;
            EndLine();
        }

        void AddSprite(Sprite _sprite)
        {
            if (_sprite)
                _line.Add("[" + _sprite.name + "]");
        }

        void Walk(Transform _t, bool _inGrid)
        {
            GameObject _go = _t.gameObject;
            if (!_go.activeInHierarchy)
                return;
            // The line is ended first so the map starts on a line of its own. Objects under the
            // grid are still walked with _inGrid set, which lists their texts but not their
            // sprites.
            if (_go == _scene.GameGrid)
            {
                EndLine();
                _screen.Append(Map(_scene));
            }
            else if (!_inGrid)
            {
                AddSprite(_go.GetComponent<Image>()?.sprite);
                AddSprite(_go.GetComponent<SpriteRenderer>()?.sprite);
            }
            if (_t == _scene.GoodnessMask)
            {
                // A scale of 1.5 gives no '#', and a scale of 0 gives eight. A scale of 0.75 gives
                // 8 - 4 = 4, drawn as "####----".
                int _goodness = Mathf.RoundToInt(8 - _t.localScale.x / 1.5f * 8);
                _line.Add("[Goodness " + new string('#', _goodness) + new string('-', 8 - _goodness) + "]");
            }
            AddText(_go.GetComponent<Text>()?.text);
            AddText(_go.GetComponent<TextMesh>()?.text);
            AudioSource _source = _go.GetComponent<AudioSource>();
            // Only looping, playing and audible sources count as music; one-off sounds come from
            // Engine.SoundsPlayed instead.
            if (_source && _source.loop && _source.isPlaying && _source.volume > 0.01f)
                _music.Add(_source.clip.name);
            foreach (Transform _child in _t)
                Walk(_child, _inGrid || _go == _scene.GameGrid);
        }

        // The root list is copied before the walk starts.
        foreach (GameObject _root in Engine.RootObjects.ToList())
            Walk(_root.transform, false);
        EndLine();
        if (_music.Count > 0)
            _screen.AppendLine("(music) " + string.Join(", ", _music));
        if (Engine.SoundsPlayed.Count > 0)
            _screen.AppendLine("(sound) " + string.Join(", ", Engine.SoundsPlayed));
        Engine.SoundsPlayed.Clear();
        return _screen.ToString();
    }

    /// <summary>Each tile shows its front-most sprite: the one nearest the camera, else the last drawn.</summary>
    static string Map(Scene _scene)
    {
        List<(Vector3 Position, char Char)> _marks = new List<(Vector3, char)>();
        foreach (Transform _t in _scene.GameGrid.transform.Tree())
        {
            SpriteRenderer _renderer = _t.GetComponent<SpriteRenderer>();
            if (!_t.gameObject.activeInHierarchy || !_renderer || !_renderer.sprite)
                continue;
            Sprite _sprite = _renderer.sprite;
            if (_scene.RoadExits.TryGetValue(_sprite, out int _exits))
            {
                // Each 90° turn moves north to west, east to north, south to east and west to
                // south. For example, RoadOne (west, 8) at 90° becomes south, 4, and is drawn as
                // '╷'; an angle of 270 gives three turns.
                for (int _turns = Mathf.RoundToInt(_t.eulerAngles.z / 90) % 4; _turns > 0; _turns--)
                    _exits = ((_exits & 1) << 3) | ((_exits & 2) >> 1) | ((_exits & 4) >> 1) | ((_exits & 8) >> 1);
                _marks.Add((_t.position, RoadChars[_exits]));
            }
            else if (_scene.MapChars.TryGetValue(_sprite, out char _char))
                _marks.Add((_t.position, _char));
        }
        if (_marks.Count == 0)
            return "";

        // The lowest x and y become cell 0, and positions are rounded to whole units, one unit per
        // tile.
        float _left = _marks.Min(_m => _m.Position.x), _bottom = _marks.Min(_m => _m.Position.y);
        int _width = _marks.Max(_m => Mathf.RoundToInt(_m.Position.x - _left)) + 1;
        int _height = _marks.Max(_m => Mathf.RoundToInt(_m.Position.y - _bottom)) + 1;
        char[,] _cells = new char[_width, _height];
        float[,] _depth = new float[_width, _height];
        foreach ((Vector3 _position, char _char) in _marks)
        {
            int x = Mathf.RoundToInt(_position.x - _left), y = Mathf.RoundToInt(_position.y - _bottom);
            // Lower z is nearer the camera and wins. Values within 0.001 count as a tie, which the
            // later mark in tree order takes.
            if (_cells[x, y] == '\0' || _position.z <= _depth[x, y] + 0.001f)
            {
                _cells[x, y] = _char;
                _depth[x, y] = _position.z;
            }
        }

        StringBuilder _map = new StringBuilder();
        // Rows go from the highest y down, because y grows upward in the scene but the text runs
        // downward.
        for (int y = _height - 1; y >= 0; y--)
        {
            for (int x = 0; x < _width; x++)
                _map.Append(_cells[x, y] == '\0' ? ' ' : _cells[x, y]);
            _map.AppendLine();
        }
        return _map.ToString();
    }
}
