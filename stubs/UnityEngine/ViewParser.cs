// Reads a view file (Unity's prefab; the format is in README.md, "View files") into a GameObject
// asset. Values are assigned, and references resolved, after the whole file is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class ViewParser
    {
        private sealed class Str { public string Text; }
        private sealed class Ref { public string Path, Type, Method; }
        private sealed class Res { public string Path; }

        private sealed class Assignment
        {
            public Component Target;
            public MemberInfo Member;
            public object Value;
            public int Line;
        }

        private static Dictionary<string, Type> _types;
        private readonly string _file;
        private int _line;
        private string _text;
        private int _pos;

        private ViewParser(string file)
        {
            _file = file;
        }

        public static GameObject Parse(string file)
        {
            return new ViewParser(file).Build();
        }

        private GameObject Build()
        {
            GameObject root = null;
            var stack = new List<(int indent, GameObject go)>();
            var assignments = new List<Assignment>();
            string[] lines = File.ReadAllLines(_file);
            for (_line = 1; _line <= lines.Length; _line++)
            {
                _text = lines[_line - 1].TrimEnd();
                string content = _text.TrimStart(' ');
                if (content.Length == 0 || content[0] == '#') continue;
                int indent = _text.Length - content.Length;
                if (indent % 2 != 0 || content[0] == '\t') throw Fail("indentation must be two spaces a level");
                while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
                GameObject owner = stack.Count > 0 && stack[stack.Count - 1].indent == indent - 2 ? stack[stack.Count - 1].go : null;
                if (content[0] == '+')
                {
                    if (owner == null) throw Fail("a component line must be indented under its object");
                    _pos = indent + 1;
                    ParseComponent(owner, assignments);
                    continue;
                }
                bool inactive = content.EndsWith("[inactive]");
                string name = inactive ? content.Substring(0, content.Length - "[inactive]".Length).TrimEnd() : content;
                var go = new GameObject(name, false);
                go._activeSelf = !inactive;
                if (indent == 0)
                {
                    if (root != null) throw Fail("a view has one root object");
                    root = go;
                }
                else if (owner == null) throw Fail("indented too deep");
                else go.transform.SetParent(owner.transform, false);
                stack.Add((indent, go));
            }
            if (root == null) throw new FormatException(_file + ": empty view");
            foreach (Assignment a in assignments)
            {
                _line = a.Line;
                Assign(a);
            }
            return root;
        }

        private Exception Fail(string message)
        {
            return new FormatException(_file + ":" + _line + ": " + message);
        }

        #region Lines

        private void ParseComponent(GameObject owner, List<Assignment> assignments)
        {
            SkipSpaces();
            string typeName = ReadUntil(" ");
            Type type = FindType(typeName);
            Component target = typeof(Transform).IsAssignableFrom(type) ? owner.transform : owner.AddComponent(type);
            while (true)
            {
                SkipSpaces();
                if (_pos >= _text.Length) break;
                string field = ReadUntil("=");
                if (_pos >= _text.Length) throw Fail("expected field=value after " + field);
                _pos++;
                MemberInfo member = FindMember(type, field);
                if (member == null) throw Fail("unknown field " + type.Name + "." + field);
                assignments.Add(new Assignment { Target = target, Member = member, Value = ParseValue(), Line = _line });
            }
        }

        private object ParseValue()
        {
            if (_pos >= _text.Length) throw Fail("missing value");
            char c = _text[_pos];
            if (c == '"') return new Str { Text = ReadQuoted() };
            if (c == '(')
            {
                _pos++;
                string[] parts = ReadUntil(")").Split(',');
                if (_pos >= _text.Length) throw Fail("missing )");
                _pos++;
                return Array.ConvertAll(parts, p => float.Parse(p.Trim(), CultureInfo.InvariantCulture));
            }
            if (c == '[')
            {
                _pos++;
                var items = new List<object>();
                while (true)
                {
                    SkipSpaces();
                    if (_pos >= _text.Length) throw Fail("missing ]");
                    if (_text[_pos] == ']') break;
                    items.Add(ParseValue());
                    SkipSpaces();
                    if (_pos < _text.Length && _text[_pos] == ',') _pos++;
                }
                _pos++;
                return items;
            }
            if (c == '@')
            {
                _pos++;
                var r = new Ref { Path = _pos < _text.Length && _text[_pos] == '"' ? ReadQuoted() : ReadUntil(" ,]:") };
                if (_pos < _text.Length && _text[_pos] == ':')
                {
                    _pos++;
                    string call = ReadUntil(" ,]");
                    int dot = call.LastIndexOf('.');
                    if (dot <= 0) throw Fail("expected @path:Type.Method");
                    r.Type = call.Substring(0, dot);
                    r.Method = call.Substring(dot + 1);
                }
                return r;
            }
            if (c == '<')
            {
                _pos++;
                var res = new Res { Path = ReadUntil(">") };
                if (_pos >= _text.Length) throw Fail("missing >");
                _pos++;
                return res;
            }
            string token = ReadUntil(" ,]");
            if (token.Length == 0) throw Fail("missing value");
            return token;
        }

        private string ReadQuoted()
        {
            var sb = new System.Text.StringBuilder();
            for (_pos++; _pos < _text.Length; _pos++)
            {
                char c = _text[_pos];
                if (c == '"')
                {
                    _pos++;
                    return sb.ToString();
                }
                if (c == '\\' && _pos + 1 < _text.Length)
                {
                    c = _text[++_pos];
                    if (c == 'n') c = '\n';
                }
                sb.Append(c);
            }
            throw Fail("missing closing quote");
        }

        private string ReadUntil(string stops)
        {
            int start = _pos;
            while (_pos < _text.Length && stops.IndexOf(_text[_pos]) < 0) _pos++;
            return _text.Substring(start, _pos - start);
        }

        private void SkipSpaces()
        {
            while (_pos < _text.Length && _text[_pos] == ' ') _pos++;
        }

        #endregion

        #region Values

        private void Assign(Assignment a)
        {
            Type type = a.Member is FieldInfo f ? f.FieldType : ((PropertyInfo)a.Member).PropertyType;
            object value;
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                value = GetValue(a.Target, a.Member) ?? Activator.CreateInstance(type, true);
                foreach (object item in a.Value is List<object> list ? list : new List<object> { a.Value })
                {
                    if (!(item is Ref r) || r.Method == null) throw Fail("expected @path:Type.Method");
                    Type targetType = FindType(r.Type);
                    Component target = Resolve(a.Target.gameObject, r.Path).GetComponent(targetType);
                    if (target == null) throw Fail("no " + r.Type + " at @" + r.Path);
                    ((UnityEventBase)value).AddPersistentCall(target, r.Method);
                }
            }
            else value = Convert(a.Value, type, a.Target.gameObject);
            if (a.Member is FieldInfo field) field.SetValue(a.Target, value);
            else ((PropertyInfo)a.Member).SetValue(a.Target, value);
        }

        private object GetValue(Component target, MemberInfo member)
        {
            return member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
        }

        private object Convert(object node, Type type, GameObject owner)
        {
            switch (node)
            {
                case Str s when type == typeof(string):
                    return s.Text;
                case string token when type == typeof(bool):
                    return bool.Parse(token);
                case string token when type.IsEnum:
                    return Enum.Parse(type, token);
                case string token when type.IsPrimitive:
                    return System.Convert.ChangeType(double.Parse(token, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                case float[] v when v.Length >= 2 && type == typeof(Vector2):
                    return new Vector2(v[0], v[1]);
                case float[] v when v.Length >= 2 && type == typeof(Vector3):
                    return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
                case float[] v when v.Length >= 4 && type == typeof(Vector4):
                    return new Vector4(v[0], v[1], v[2], v[3]);
                case float[] v when v.Length >= 3 && type == typeof(Color):
                    return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1);
                case List<object> items when type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < items.Count; i++)
                    {
                        object item = Convert(items[i], element, owner);
                        if (type.IsArray) list[i] = item;
                        else list.Add(item);
                    }
                    return list;
                case Ref r when r.Method == null && type.IsAssignableFrom(typeof(GameObject)):
                    return Resolve(owner, r.Path);
                case Ref r when r.Method == null && typeof(Component).IsAssignableFrom(type):
                    Component c = Resolve(owner, r.Path).GetComponent(type);
                    if (c == null) throw Fail("no " + type.Name + " at @" + r.Path);
                    return c;
                case Res res when typeof(Object).IsAssignableFrom(type):
                    Object asset = Resources.Load(res.Path, type);
                    if (asset == null) throw Fail("no resource " + res.Path + " of type " + type.Name);
                    return asset;
            }
            throw Fail("a value of this form does not fit a " + type.Name);
        }

        // A path of child names from the component's object; "." is itself, ".." its parent.
        private GameObject Resolve(GameObject from, string path)
        {
            Transform t = from.transform;
            foreach (string part in path.Split('/'))
            {
                if (part == "." || part.Length == 0) continue;
                t = part == ".." ? t._parent : t._children.Find(child => child.gameObject._name == part);
                if (t is null) throw Fail("no object at @" + path);
            }
            return t.gameObject;
        }

        #endregion

        #region Types and members

        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null) return f;
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite) return p;
            }
            return null;
        }

        // Component types by simple and full name; a simple name held by two types is ambiguous (null).
        private Type FindType(string name)
        {
            if (_types == null) IndexTypes(false);
            if (!_types.ContainsKey(name)) IndexTypes(true);
            if (!_types.TryGetValue(name, out Type type)) throw Fail("unknown type " + name);
            if (type == null) throw Fail("ambiguous type " + name + ": use the full name");
            return type;
        }

        // Scans the loaded assemblies that use the engine; after a miss, also the ones beside the program.
        private static void IndexTypes(bool loadAll)
        {
            if (loadAll)
            {
                foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(dll));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            _types = new Dictionary<string, Type>();
            Assembly engine = typeof(Component).Assembly;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm != engine && !Array.Exists(asm.GetReferencedAssemblies(), r => r.Name == engine.GetName().Name)) continue;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) continue;
                    _types[t.FullName] = t;
                    _types[t.Name] = _types.TryGetValue(t.Name, out Type other) && other != t ? null : t;
                }
            }
        }

        #endregion
    }
}
