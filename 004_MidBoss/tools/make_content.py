#!/usr/bin/env python3
"""Makes the placeholder content the game loads: 004_MidBoss/Content/, share/, credits.txt and version.txt.

Art and sound are blank: transparent textures at least as large as every region the code cuts from
them (the cursors an arrow, the logo its name, the death card a flat colour), silent sounds and
music, pass-through effects that declare the parameters and techniques the code sets. Fonts are drawn from Bitstream Vera (ttf-bitstream-vera) and DejaVu (fonts-dejavu-core).
Formats: XNB as MonoGame 3.8.3's ContentManager reads it (textures and sounds LZ4-compressed), MGFX
version 10 for OpenGL inside effect XNBs, .nfo font info as TextureFontLib.TextureFontInfoReader
reads it, pixel-font JSON as MidBoss.Resources.GetPixelFontInfo reads it, Ogg Vorbis music.

Needs Debian's python3-pil and vorbis-tools (oggenc); run it with Debian's python3:
    /usr/bin/python3 004_MidBoss/tools/make_content.py
"""
import json
import os
import re
import shutil
import struct
import subprocess
import wave
import zlib

from PIL import Image, ImageChops, ImageDraw, ImageFilter, ImageFont

GAME = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))  # 004_MidBoss
REPO = os.path.dirname(GAME)
CONTENT = os.path.join(GAME, 'Content')
VERA = '/usr/share/fonts/truetype/ttf-bitstream-vera/'
DEJAVU = '/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf'
CODE = [os.path.join(GAME, 'src'), os.path.join(REPO, '003_Framework', 'src')]

# Textures whose size the code takes from the image itself, or that are drawn whole; all others are
# as large as the regions cut from them, and at least 32 x 32.
SIZES = {
    'widgets/checkoff': (16, 16), 'widgets/checkon': (16, 16), 'widgets/scrollbutton': (16, 16), 'widgets/info': (16, 16),
    'widgets/sliderempty': (16, 8), 'widgets/sliderfull': (16, 8), 'widgets/nameplate': (64, 16),
    'widgets/progressbar': (128, 8), 'widgets/progressbarbackground': (128, 8), 'widgets/parchment': (96, 96),
    'widgets/catmerchant': (128, 128), 'widgets/portraitbackground': (64, 72), 'widgets/portraitframe': (64, 72),
    'misc/head': (128, 128), 'misc/logo': (512, 160), 'misc/title': (512, 96),
    'textures/mid_portrait': (393, 274),  # 3 x 2 portraits of 131 x 137 (Characters.Init)
    'widgets/minimap': (64, 32),          # 31 squares, 8 a row, of width / 8 (MiniMap)
    'widgets/mid': (160, 32),             # one square per Mood (MidIndicator)
    'widgets/experience': (500, 40),      # the bar is a fifth of the width, half the height (StatusWidget)
    'widgets/social': (64, 64),           # four icons, one per quadrant (Titlescreen)
    'fonts/specialglyphs': (224, 64),     # SpecialGlyphs.Glyphs and PixelGlyphs
    'textures/palette': (16, 16), 'textures/plasmaramp': (256, 8), 'textures/plasma': (256, 256),
    'textures/void': (256, 256), 'textures/black_clouds': (256, 256),
    'textures/fireportal_background': (256, 256), 'textures/fireportal_clouds': (256, 256),
    'textures/mid_highres': (256, 256), 'textures/imp_and_mid': (256, 256), 'textures/skeleton': (256, 256),
    'textures/merchant': (256, 256), 'textures/zombie': (256, 256),
    # the death card's default theme (Card.Init)
    'textures/card_base': (256, 384), 'textures/card_border_color': (256, 384),
    'textures/card_border_overlay': (256, 384), 'textures/card_border_top': (256, 384),
}
# The card themes the code names (DeathCardMode, events, Steam items, the floppy disk): folder -> name, colour.
CARD_THEMES = {'gold': ('Gold (victory)', (150, 115, 30, 255)), 'platinum': ('Platinum (closed beta)', (120, 125, 135, 255)),
               'pride': ('Pride', (130, 40, 110, 255)), 'shamrock': ('Shamrock', (30, 100, 45, 255)),
               'classic': ('MidBoss Classic', (30, 50, 120, 255))}
SIZES.update(('cardthemes/%s/card_base' % folder, (256, 384)) for folder in CARD_THEMES)
# Flat colours: the death card is opaque, for the data Card.EncodeAndSave hides in its opaque pixels.
FLAT = {'textures/card_base': (48, 40, 64, 255), 'textures/card_border_color': (255, 255, 255, 255)}
FLAT.update(('cardthemes/%s/card_base' % folder, colour) for folder, (_, colour) in CARD_THEMES.items())

# Effects: parameters as name:kind (1 float, 2 Vector2, m Matrix, t texture, NxK array of K kind) and
# techniques, as the code sets them. An effect with MatrixTransform gets a vertex shader that applies it.
EFFECTS = {
    'retro': ('PixelSize:2 PaletteSize:2 PaletteStride:2 SaturationOffset:1', 'WithSaturation WithoutSaturation'),
    'sketch': ('PixelSize:2', 'Sketch'),
    'gamma': ('Gamma:1', 'Gamma'),
    'plasma': ('Time:1 FalloffPow:1 AlphaPow:1 UvScale:2 Dist:2', 'Plasma'),
    'tbscale2x': ('PixelSize:2 HalfPixelSize:2 Tolerance:1', 'TBScale2x'),
    'spriterot': ('SeekSize1:2 SeekSize2:2', 'Default Palettized'),
    'GaussianBlur': ('weights:1x15 offsets:2x15 colorMapTexture:t', 'GaussianBlur'),
    'palette': ('', 'Palette'),
    'AngledCrop': ('Center:2 AngleVector:2 HalfAngleSize:1 AspectRatio:2', 'AngledCrop'),
    'shine': ('', 'Shine'),
    'mask': ('MaskScale:2 MaskOffset:2', 'Mask'),
    'cardmask': ('', 'CardMask'),
    'flame': ('RedPower:1 White:1 Time:1 XScale:1 YScale:1 YOffset:1 AlphaPower:1', 'Flame'),
    'basic': ('MatrixTransform:m', 'Default Palettized'),
    'shadow': ('MatrixTransform:m', 'Default Buffered'),
    'statics': ('MatrixTransform:m', 'Default'),
}

# Texture fonts (Resources.LoadFont): file -> (TrueType file, pixel size, antialiased, outlined, bold file).
# Pixel fonts (.json) are not antialiased; "high contrast" fonts get a black outline.
FONTS = {
    'pixelvera': ('Vera.ttf', 12, False, False, 'VeraBd.ttf'),
    'pixelvera high contrast': ('Vera.ttf', 12, False, True, 'VeraBd.ttf'),
    'pixelvera medium': ('VeraBd.ttf', 16, False, False, None),
    'pixelvera medium high contrast': ('VeraBd.ttf', 16, False, True, None),
    'pixelvera large': ('VeraBd.ttf', 22, False, False, None),
    'pixelvera large high contrast': ('VeraBd.ttf', 22, False, True, None),
    'Bitstream Vera Sans': ('Vera.ttf', 13, True, False, 'VeraBd.ttf'),
    'Bitstream High Contrast': ('Vera.ttf', 13, True, True, 'VeraBd.ttf'),
    'menufont': ('VeraBd.ttf', 18, True, False, None),
    'bindfont': ('Vera.ttf', 10, True, False, None),
    'fixedsys': ('VeraMono.ttf', 13, False, False, None),  # drawn in 8 x 16 cells (Mid-OS)
    'midbossclassic': ('Vera.ttf', 10, False, False, None),
    'nameplatefont': ('VeraBd.ttf', 14, True, False, None),
    'notificationfont': ('Vera.ttf', 14, True, False, None),
    'damagemedium': ('VeraBd.ttf', 16, True, False, None),
    'damagemedium high contrast': ('VeraBd.ttf', 16, True, True, None),
    'damagelarge': ('VeraBd.ttf', 22, True, False, None),
    'damagelarge high contrast': ('VeraBd.ttf', 22, True, True, None),
}
SPRITEFONTS = {'FPSfont': ('VeraMono.ttf', 12), 'screenshotfont': ('Vera.ttf', 14)}
CHARS = [chr(c) for c in range(32, 127)] + ['\u2013', '\u2026']

MUSIC = ['title', 'snorri', 'cratefish', 'gameover', '03-00-01-ambient', '04-00-01-action', '05-02-03-ambient',
         '06-02-03-action', '07-04-05-ambient', '08-04-05-action', '09-06-08-ambient', '10-06-08-action',
         '11-09-11-ambient', '12-09-11-action', 'lichlords', 'chimera']
MUSIC_SECONDS = 240  # longer than every loop point in Music.cs (at most 3:25.5)

# MidBoss Classic (001_Skills Content): images/NAME.png, sounds/NAME.wav, music/NAME.ogg, misc/
MBC_SIZES = {'mainmenu': (320, 240), 'tilebackground': (320, 240), 'spotlight': (320, 240),
             'gameover': (160, 64), 'pane': (120, 160), 'bottompane': (320, 48), 'walls': (768, 16),
             'bigcursor': (32, 32)}

TEX = 'Microsoft.Xna.Framework.Content.Texture2DReader'


def s7(n):
    out = b''
    while n >= 0x80:
        out += bytes([n & 0x7f | 0x80])
        n >>= 7
    return out + bytes([n])


def string(text):
    data = text.encode('utf-8')
    return s7(len(data)) + data


def i32(*values):
    return struct.pack('<%di' % len(values), *values)


def f32(*values):
    return struct.pack('<%df' % len(values), *values)


def lz4(data):
    """An LZ4 block: literals, and runs of a repeated 4-byte unit (one pixel or two samples) as matches."""
    def count(n):  # a length of 15 or more goes on in bytes of up to 255
        return b'\xff' * (n // 255) + bytes([n % 255])
    out, pos = bytearray(), 0
    for m in re.finditer(rb'(.{4})\1{3,}', data, re.S):
        start, end = m.start() + 4, min(m.end(), len(data) - 5)
        if end - start < 4:
            continue
        lit, match = data[pos:start], end - start - 4
        out += bytes([min(len(lit), 15) << 4 | min(match, 15)])
        if len(lit) >= 15:
            out += count(len(lit) - 15)
        out += lit + struct.pack('<H', 4)
        if match >= 15:
            out += count(match - 15)
        pos = end
    lit = data[pos:]
    out += bytes([min(len(lit), 15) << 4]) + (count(len(lit) - 15) if len(lit) >= 15 else b'') + lit
    return bytes(out)


def xnb(readers, obj, compress=False):
    body = s7(len(readers)) + b''.join(string(r) + i32(0) for r in readers) + s7(0) + obj
    if compress:
        packed = lz4(body)
        return b'XNBd\x05\x40' + i32(14 + len(packed), len(body)) + packed
    return b'XNBd\x05\x00' + i32(10 + len(body)) + body


def write(path, data):
    path = os.path.join(GAME, path)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data.encode('utf-8') if isinstance(data, str) else data)


def texture_obj(img, premultiplied=False):
    """Texture2DReader data: SurfaceFormat.Color, one level, premultiplied RGBA."""
    if not premultiplied:
        r, g, b, a = img.split()
        img = Image.merge('RGBA', [ImageChops.multiply(c, a) for c in (r, g, b)] + [a])
    pixels = img.tobytes()
    return i32(0, img.width, img.height, 1, len(pixels)) + pixels


def save_texture(name, img):
    write('Content/%s.xnb' % name, xnb([TEX], s7(1) + texture_obj(img), compress=True))


# --- textures -------------------------------------------------------------------------------------

NAME = r'(@?"[^"]*"|(?:System\.IO\.)?Path\.Combine\([^()]*\))'
BIND = re.compile(r'([\w.]+)\s*=\s*[\w.]*LoadTexture\(\s*' + NAME + r'\s*\)')
LOAD = re.compile(r'LoadTexture\(\s*' + NAME + r'\s*\)')
RECT = re.compile(r'new\s+(?:[\w.]*\.)?Rectangle\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)')


def asset(literal):
    if 'Combine' in literal:
        return '/'.join(re.findall(r'"([^"]*)"', literal))
    return re.sub(r'\\+', '/', literal.lstrip('@').strip('"'))


def sources():
    for root in CODE:
        for folder, _, files in sorted(os.walk(root)):
            for name in sorted(files):
                if name.endswith('.cs'):
                    with open(os.path.join(folder, name), encoding='utf-8-sig', errors='replace') as f:
                        yield f.read()


def texture_sizes():
    """Each texture the code loads by name, with the extent of the literal regions cut from it: a
    Rectangle belongs to the texture named (or held in a variable) last before it in its statement."""
    sizes = {}
    for text in sources():
        for m in LOAD.finditer(text):
            sizes.setdefault(asset(m.group(1)), [32, 32])
        binds = sorted((m.start(), m.group(1).split('.')[-1], asset(m.group(2))) for m in BIND.finditer(text))
        pos = 0
        for statement in text.split(';'):
            start, pos = pos, pos + len(statement) + 1
            live = {var: name for at, var, name in binds if at < start}
            for rect in RECT.finditer(statement):
                before = statement[:rect.start()]
                refs = [(m.start(), asset(m.group(1))) for m in LOAD.finditer(before)]
                refs += [(m.start(), live[m.group(0)]) for m in re.finditer(r'\w+', before) if m.group(0) in live]
                if refs:
                    x, y, w, h = map(int, rect.groups())
                    size = sizes[max(refs)[1]]
                    size[0], size[1] = max(size[0], x + w), max(size[1], y + h)
    sizes.update((name, list(size)) for name, size in SIZES.items())
    return sizes


def cursor():
    img = Image.new('RGBA', (32, 32))
    ImageDraw.Draw(img).polygon([(1, 1), (1, 20), (6, 15), (10, 23), (13, 22), (9, 14), (16, 14)],
                                fill=(255, 255, 255, 255), outline=(0, 0, 0, 255))
    return img


def special_glyphs(size):
    """The SpecialGlyphs characters (yarn, arrows, unidentified, cursed, cratefish, master, targeted,
    innate, not targeted, not innate) drawn from DejaVu Sans in the 32-pixel columns of both tables."""
    img = Image.new('RGBA', size)
    draw = ImageDraw.Draw(img)
    font = ImageFont.truetype(DEJAVU, 14)
    marks = [('@', (230, 80, 80)), ('\u2191', None), ('\u2193', None), ('?', None), ('\u2620', None),
             ('\u2666', (110, 150, 230)), ('\u2605', (255, 210, 80)), ('\u25ce', (120, 230, 120)),
             ('\u25c6', (190, 120, 240)), ('\u25cb', (150, 150, 150)), ('\u25c7', (150, 150, 150))]
    for i, (mark, colour) in enumerate(marks):
        x, y = 32 * (i % 7) + 11, 24 + 31 * (i // 7)
        draw.text((x, y), mark, font=font, anchor='mm', fill=(colour or (255, 255, 255)) + (255,))
    return img


def textures():
    for name, (w, h) in sorted(texture_sizes().items()):
        if name.startswith('cursors/'):
            save_texture(name, cursor())
        elif name == 'fonts/specialglyphs':
            save_texture(name, special_glyphs((w, h)))
        elif name == 'misc/logo':
            img = Image.new('RGBA', (w, h))
            ImageDraw.Draw(img).text((w // 2, h // 2), 'MidBoss', font=ImageFont.truetype(VERA + 'VeraBd.ttf', 72),
                                     anchor='mm', fill=(255, 255, 255, 255))
            save_texture(name, img)
        else:
            save_texture(name, Image.new('RGBA', (w, h), FLAT.get(name, (0, 0, 0, 0))))


# --- fonts ----------------------------------------------------------------------------------------

def draw_font(ttf, px, antialias, outline, cell=None):
    """Glyphs in rows of a 256-pixel-wide texture (white, or white on a black outline; premultiplied),
    each a cell of one line's height placed at the pen position: (texture, line height,
    [(char, x, y, w, h, advance)])."""
    font = ImageFont.truetype(VERA + ttf, px)
    ascent, descent = font.getmetrics()
    pad = 1 if outline else 0
    line = cell[1] if cell else ascent + descent + 2 * pad
    glyphs, x, y = [], 0, 0
    for ch in CHARS:
        advance = cell[0] if cell else round(font.getlength(ch))
        width = max(advance, font.getbbox(ch)[2] if ch.strip() else 0) + 2 * pad
        if x + width > 256:
            x, y = 0, y + line + 1
        glyphs.append((ch, x, y, width, line, advance))
        x += width + 1
    glyph = Image.new('L', (256, y + line))
    draw = ImageDraw.Draw(glyph)
    draw.fontmode = 'L' if antialias else '1'
    top = (line - ascent - descent) // 2 if cell else pad
    for ch, gx, gy, _, _, _ in glyphs:
        draw.text((gx + pad, gy + top), ch, font=font, fill=255)
    alpha = ImageChops.lighter(glyph, glyph.filter(ImageFilter.MaxFilter(3))) if outline else glyph
    img = Image.merge('RGBA', (glyph, glyph, glyph, alpha))  # premultiplied
    return img, line, glyphs


def fonts():
    for file, (ttf, px, antialias, outline, bold) in FONTS.items():
        pixel = file.startswith('pixelvera')
        for suffix, face in [('', ttf)] + ([(' bold', bold)] if bold else []):
            img, line, glyphs = draw_font(face, px, antialias, outline, (8, 16) if file == 'fixedsys' else None)
            write('Content/fonts/%s%s.xnb' % (file, suffix), xnb([TEX], s7(1) + texture_obj(img, True), compress=True))
            if pixel:
                head = {'hspace': 0, 'vspace': 0, 'bold': bool(suffix), 'italic': False, 'size': px,
                        'linesize': line, 'xoffset': 0, 'yoffset': 0}
                rows = [json.dumps({'chr': ch, 'rect': {'x': x, 'y': y, 'width': w, 'height': h}, 'advance': adv})
                        for ch, x, y, w, h, adv in glyphs]
                write('Content/fonts/%s%s.json' % (file, suffix),
                      json.dumps(head)[:-1] + ', "glyphs": [\n' + ',\n'.join(rows) + '\n]}\n')
            else:
                info = (s7(1) + string(file) + i32(0, 0)
                        + bytes([bool(suffix), 0]) + f32(px) + i32(line, 0, 0, len(glyphs))
                        + b''.join(struct.pack('<Hiiiii', ord(ch), x, y, w, h, adv) for ch, x, y, w, h, adv in glyphs))
                write('Content/fonts/%s%s.nfo.xnb' % (file, suffix),
                      xnb(['TextureFontLib.TextureFontInfoReader, TextureFontLib'], info))
    for name, (ttf, px) in SPRITEFONTS.items():
        img, line, glyphs = draw_font(ttf, px, True, False)
        lists = 'Microsoft.Xna.Framework.Content.ListReader`1[[%s]]'
        readers = ['Microsoft.Xna.Framework.Content.SpriteFontReader', TEX,
                   lists % 'Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework',
                   'Microsoft.Xna.Framework.Content.RectangleReader', lists % 'System.Char, mscorlib',
                   'Microsoft.Xna.Framework.Content.CharReader',
                   lists % 'Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework',
                   'Microsoft.Xna.Framework.Content.Vector3Reader']
        n = i32(len(glyphs))
        obj = (s7(1) + s7(2) + texture_obj(img, True)
               + s7(3) + n + b''.join(i32(x, y, w, h) for _, x, y, w, h, _ in glyphs)
               + s7(3) + n + b''.join(i32(0, 0, w, h) for _, _, _, w, h, _ in glyphs)
               + s7(5) + n + b''.join(ch.encode('utf-8') for ch, *_ in glyphs) + i32(line) + f32(0)
               + s7(7) + n + b''.join(f32(0, w, adv - w) for _, _, _, w, _, adv in glyphs) + b'\x01?')
        write('Content/%s.xnb' % name, xnb(readers, obj, compress=True))


# --- sounds and music -----------------------------------------------------------------------------

def sounds():
    names = set()
    for text in sources():
        names.update(asset(m.group(1)) for m in re.finditer(r'LoadSound\([^;]*?' + NAME, text) if 'sounds' in m.group(1))
    rate, samples = 22050, 2205
    fmt = struct.pack('<hhiihhh', 1, 1, rate, rate * 2, 2, 16, 0)
    obj = s7(1) + i32(len(fmt)) + fmt + i32(samples * 2) + bytes(samples * 2) + i32(0, samples, 100)
    for name in sorted(names):
        write('Content/%s.xnb' % name, xnb(['Microsoft.Xna.Framework.Content.SoundEffectReader'], obj, compress=True))


def silent_ogg(seconds):
    return subprocess.run(['oggenc', '-Q', '-r', '-B', '16', '-C', '1', '-R', '8000', '-q', '-1', '-s', '1',
                           '-o', '-', '-'], input=bytes(seconds * 16000), capture_output=True, check=True).stdout


def music():
    ogg = silent_ogg(MUSIC_SECONDS)
    for name in MUSIC:
        write('Content/music/%s.ogg' % name, ogg)


# --- effects --------------------------------------------------------------------------------------

PS = '''#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
'''
VS = '''#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 vs_uniforms_vec4[4];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_Position = vec4(dot(vs_v0, vs_uniforms_vec4[0]), dot(vs_v0, vs_uniforms_vec4[1]), dot(vs_v0, vs_uniforms_vec4[2]), dot(vs_v0, vs_uniforms_vec4[3]));
	vFrontColor = vs_v1;
	vTexCoord0 = vec4(vs_v2.xy, 0.0, 0.0);
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
'''
SHAPES = {'1': (0, 1, 1), '2': (1, 1, 2), 'm': (2, 4, 4)}  # class (scalar, vector, matrix), rows, columns


def parameter(name, kind):
    head = string(name) + string('') + i32(0)  # name, semantic, no annotations
    if kind == 't':
        return bytes([3, 7]) + head + bytes([0, 0]) + i32(0, 0)  # object texture2D
    kind, _, count = kind.partition('x')
    cls, rows, cols = SHAPES[kind]
    head = bytes([cls, 3]) + head + bytes([rows, cols])  # single
    if count:
        return head + i32(int(count)) + parameter('', kind) * int(count) + i32(0)
    values = [float(i % 5 == 0) for i in range(16)] if kind == 'm' else [0.0] * (rows * cols)
    return head + i32(0, 0) + f32(*values)


def shader(vertex, code):
    data = bytes([vertex]) + i32(len(code)) + code.encode() + b'\x00'  # no samplers: ps_s0 reads unit 0
    if not vertex:
        return data + b'\x00\x00'
    attributes = b''.join(string('vs_v%d' % i) + bytes([i, 0]) + struct.pack('<h', 0) for i in range(3))
    return data + b'\x01\x00' + b'\x03' + attributes  # constant buffer 0; position, color, texture coordinate


def effect(params, techniques):
    params = [p.split(':') for p in params.split()]
    names = [n for n, _ in params]
    vertex = 'MatrixTransform' in names
    body = (i32(1) + string('vs_uniforms_vec4') + struct.pack('<h', 64) + i32(1, names.index('MatrixTransform'))
            + struct.pack('<H', 0)) if vertex else i32(0)
    body += i32(2 if vertex else 1) + shader(0, PS) + (shader(1, VS) if vertex else b'')
    body += i32(len(params)) + b''.join(parameter(n, k) for n, k in params)
    body += i32(len(techniques.split()))
    for technique in techniques.split():
        body += string(technique) + i32(0, 1) + string('P0') + i32(0, 1 if vertex else -1, 0) + b'\x00\x00\x00'
    body += b'MGFX'
    return b'MGFX' + bytes([10, 0]) + struct.pack('<I', zlib.crc32(body)) + body


def effects():
    for name, (params, techniques) in EFFECTS.items():
        code = effect(params, techniques)
        write('Content/shaders/%s.xnb' % name, xnb(['Microsoft.Xna.Framework.Content.EffectReader'], s7(1) + i32(len(code)) + code))


# --- data -----------------------------------------------------------------------------------------

def tilesets():
    """carpet.xml and cobble.xml: the blob layout of MidBoss Classic's DummyTileset (7 x 7 tiles, the
    neighbour masks of each) with 64 x 32 tiles, in the XML form Blobator's BlobTileset.FromXmlFile reads."""
    with open(os.path.join(REPO, '001_Skills/src/DummyTileset.cs')) as f:
        dummy = f.read()
    tiles = re.findall(r'"x", (\d+) \}, \{ "y", (\d+) \}.*?"indices", new List<object> \{ ([\d, ]+) \}', dummy, re.S)
    covered = sorted(int(i) for _, _, indices in tiles for i in indices.split(','))
    assert covered == list(range(256)), 'DummyTileset does not map each neighbour mask once'
    rows = ''.join('    <tile>\n      <source x="%d" y="%d" width="64" height="32" />\n      <indices>%s</indices>\n'
                   '    </tile>\n' % (int(x) * 2, int(y), indices) for x, y, indices in tiles)
    for name in ('carpet', 'cobble'):
        write('Content/textures/%s.xml' % name, '<?xml version="1.0" encoding="utf-8"?>\n<tileset image="%s.png">\n'
              '  <bits topLeft="1" top="2" topRight="4" right="8" bottomRight="16" bottom="32" bottomLeft="64" left="128" />\n'
              '  <tiles>\n%s  </tiles>\n</tileset>\n' % (name, rows))


TEXTS = {
    'version.txt': '1.3.0\n',
    'credits.txt': '''=MidBoss

A turn-based roguelike about an imp who possesses the monsters it defeats.

=This build
Art, sound and music: blank placeholders
Fonts: Bitstream Vera and DejaVu
Engine: MonoGame on .NET

%=Thank you for playing!
''',
    'Content/MBClassic/readme.txt': '''MidBoss Classic
===============

You are an imp. Possess the monsters you defeat, take their forms and
abilities, and fight your way down the dungeon.

Controls
  Move ............ W A S D and Q E Z C, or the numpad
  Wait ............ Space or numpad 5
  Menus ........... P, O and I, or 1, 2 and 3
  Confirm ......... Space or Enter
  Back ............ Escape
  Log size ........ L

Your game is saved when you leave it.
''',
    'share/twitter_template.html': '''<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8">
<title>Share your death card</title>
<link rel="stylesheet" href="{3}">
<script src="{4}"></script>
</head>
<body>
<form method="post" action="{0}">
<p><img src="{2}" alt="Death card"></p>
<p><textarea name="text" rows="3" cols="60">{1}</textarea></p>
<input type="hidden" name="image" value="{2}">
<p><button type="submit">Share on Twitter</button></p>
</form>
</body>
</html>
''',
    'share/twitter.css': 'body { background: #222; color: #eee; font-family: sans-serif; text-align: center; }\n',
    'share/twitter.js': 'window.onload = function () { document.getElementsByName("text")[0].focus(); };\n',
}


def data():
    tilesets()
    for path, text in TEXTS.items():
        write(path, text)
    for folder, (name, _) in CARD_THEMES.items():  # CardTheme.TryLoad
        write('Content/cardthemes/%s/theme.xml' % folder, '<ThemeFile>\n  <Theme>\n    <String name="name">%s</String>\n'
              '    <Boolean name="victory">%s</Boolean>\n  </Theme>\n</ThemeFile>\n' % (name, 'true' if folder == 'gold' else 'false'))


def classic():
    """MidBoss Classic's files under Content/MBClassic: blank images, silent sounds and music, Vera."""
    text = open(os.path.join(REPO, '001_Skills/src/Content.cs')).read()
    lists = dict(re.findall(r'(\w+)Names =\s*\{([^}]*)\}', text))
    for folder in ('images', 'sounds', 'misc'):
        os.makedirs(os.path.join(CONTENT, 'MBClassic', folder), exist_ok=True)
    for name in re.findall(r'"(\w+)"', lists['image']):
        Image.new('RGBA', MBC_SIZES.get(name, (16, 16))).save(os.path.join(CONTENT, 'MBClassic', 'images', name + '.png'))
    for name in re.findall(r'"(\w+)"', lists['sound']):
        with wave.open(os.path.join(CONTENT, 'MBClassic', 'sounds', name + '.wav'), 'wb') as w:
            w.setnchannels(1)
            w.setsampwidth(2)
            w.setframerate(22050)
            w.writeframes(bytes(4410))
    ogg = silent_ogg(60)
    for name in re.findall(r'"(\w+)"', lists['music']):
        write('Content/MBClassic/music/%s.ogg' % name, ogg)
    write('Content/MBClassic/misc/imps lament.ogg', ogg)
    shutil.copyfile(VERA + 'Vera.ttf', os.path.join(CONTENT, 'MBClassic', 'misc', 'Vera.ttf'))


if __name__ == '__main__':
    shutil.rmtree(CONTENT, ignore_errors=True)
    textures()
    fonts()
    sounds()
    music()
    effects()
    data()
    classic()
