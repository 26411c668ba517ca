#!/usr/bin/env python3
"""Packs the game's GLSL effects into MonoGame MGFX (version 10, OpenGL profile 0), the format Effect(device, bytes)
reads; for the effects loaded through Content.Load<Effect> it wraps the MGFX in an .xnb for EffectReader.

Each effect: a vertex and a fragment shader in this folder (<stem>.vert, <stem>.frag) and its parameter list below.
The script prepends to each shader the declarations of its parameters: all non-texture parameters live in one
uniform vec4 array (MonoGame's constant buffer, shared by both stages), each parameter under its own name as a
macro; textures become sampler uniforms. Matrices arrive transposed as MonoGame stores them (HLSL order), so in GLSL
`v * World` is XNA's Vector4.Transform(v, World). Vertex shaders end with FX_POSITION(clipPosition), which applies
MonoGame's posFixup and maps D3D depth (0..w) to GL's (-w..w), as MonoGame's own effects do.
"""
import os
import struct
import sys
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
CONTENT = os.path.dirname(HERE)
ROOT = os.path.dirname(CONTENT)

# VertexElementUsage
POSITION, COLOR, TEXCOORD, NORMAL = 0, 1, 2, 3
POS_TEX = [('in_Position', POSITION, 0), ('in_TexCoord', TEXCOORD, 0)]
POS_NORMAL_TEX = [('in_Position', POSITION, 0), ('in_Normal', NORMAL, 0), ('in_TexCoord', TEXCOORD, 0)]
MULTITEXTURED = POS_NORMAL_TEX + [('in_Weights', TEXCOORD, 1)]

EFFECTS = [
    dict(name='WaterFX', stem='water', out='Content/Effects/WaterFX.xnb', technique='Water', attributes=POS_TEX,
         params=[('xWorld', 'mat4'), ('xView', 'mat4'), ('xReflectionView', 'mat4'), ('xProjection', 'mat4'),
                 ('xReflectionMap', 'tex2d:clamp'), ('xNormalTexture', 'tex2d'), ('xAlphaTexture', 'tex2d:clamp'),
                 ('xWaveLength', 'float'), ('xWaveHeight', 'float'), ('xTime', 'float'), ('xMapRadius', 'float'),
                 ('xWindDirection', 'vec3'), ('xCamPos', 'vec3')]),
    dict(name='CabinFx', stem='cabin', out='Content/Effects/CabinFx.xnb', technique='Cabin', attributes=POS_NORMAL_TEX,
         params=[('World', 'mat4'), ('ViewProjection', 'mat4'), ('LightDirection', 'vec3'), ('LightColor', 'vec3'),
                 ('DiffuseColor', 'vec3'), ('AmbientColor', 'vec3'), ('Illuminated', 'bool'), ('BacklightOn', 'bool'),
                 ('ColorMap', 'tex2d'), ('NightMap', 'tex2d'), ('LightMap', 'tex2d')]),
    dict(name='skydome_gl', stem='skydome', out='Data/Effects/skydome_gl.mgfxo', technique='Sky', attributes=MULTITEXTURED,
         params=[('World', 'mat4'), ('View', 'mat4'), ('Projection', 'mat4'), ('CameraPosition', 'vec3'),
                 ('LightDirection', 'vec3'), ('LightColor', 'vec3'), ('DiffuseColor', 'vec3'), ('AmbientColor', 'vec3'),
                 ('ColorMap', 'tex2d')]),
    dict(name='terrain_mt', stem='terrain', out='Data/Effects/terrain_mt.mgfxo', technique='MultiTextured',
         attributes=MULTITEXTURED,
         params=[('World', 'mat4'), ('ViewProjection', 'mat4'), ('CameraPosition', 'vec3'), ('LightDirection', 'vec3'),
                 ('LightColor', 'vec3'), ('DiffuseColor', 'vec3'), ('AmbientColor', 'vec3'), ('FogEnd', 'float'),
                 ('FogColor', 'vec3'), ('IsFogActive', 'bool')]
                + [('TextureTileScale%d' % i, 'float') for i in range(5)] + [('Texture%d' % i, 'tex2d') for i in range(5)]),
    dict(name='sceneryobj', stem='scenery', out='Data/Effects/sceneryobj.mgfxo', technique='SceneryObject',
         attributes=POS_NORMAL_TEX,
         params=[('WorldViewProjection', 'mat4'), ('CameraPosition', 'vec3'), ('LightDirection', 'vec3'),
                 ('LightColor', 'vec3'), ('DiffuseColor', 'vec3'), ('AmbientColor', 'vec3'), ('FogFarEnd', 'float'),
                 ('FogColour', 'vec3'), ('UseFog', 'bool'), ('UseTexture', 'bool'), ('AlphaRefValue', 'float'),
                 ('BaseTexture', 'tex2d')]),
]

# EffectParameterClass, EffectParameterType, rows, columns, registers
KINDS = {'float': (0, 3, 1, 1, 1), 'bool': (0, 1, 1, 1, 1), 'vec3': (1, 3, 1, 3, 1), 'mat4': (2, 3, 4, 4, 4),
         'tex2d': (3, 7, 0, 0, 0)}
SWIZZLE = {'float': '.x', 'vec3': '.xyz'}
UNIFORMS = 'fx_uniforms_vec4'


def s7(text):
    data = text.encode('utf-8')
    n, out = len(data), b''
    while True:
        byte = n & 0x7f
        n >>= 7
        out += bytes([byte | (0x80 if n else 0)])
        if not n:
            return out + data


def layout(effect):
    """Register of each non-texture parameter in the uniform array, texture unit of each texture."""
    regs, units, reg = {}, {}, 0
    for name, kind in effect['params']:
        base = kind.split(':')[0]
        if base == 'tex2d':
            units[name] = len(units)
        else:
            regs[name] = reg
            reg += KINDS[base][4]
    return regs, units, reg


def prologue(effect, stage):
    regs, units, count = layout(effect)
    lines = ['#ifdef GL_ES', 'precision highp float;', 'precision mediump int;', '#endif', '',
             'uniform vec4 %s[%d];' % (UNIFORMS, max(count, 1))]
    for name, kind in effect['params']:
        base = kind.split(':')[0]
        if base == 'mat4':
            r = regs[name]
            lines.append('#define %s mat4(%s)' % (name, ', '.join('%s[%d]' % (UNIFORMS, r + i) for i in range(4))))
        elif base == 'bool':
            lines.append('#define %s (%s[%d].x != 0.0)' % (name, UNIFORMS, regs[name]))
        elif base in SWIZZLE:
            lines.append('#define %s %s[%d]%s' % (name, UNIFORMS, regs[name], SWIZZLE[base]))
        elif stage == 'frag':
            lines.append('uniform sampler2D %s;' % name)
    if stage == 'vert':
        lines.append('uniform vec4 posFixup;')
        for attr, usage, index in effect['attributes']:
            lines.append('attribute vec4 %s;' % attr)
        lines.append('#define FX_POSITION(p) gl_Position = (p); gl_Position.y = gl_Position.y * posFixup.y; '
                     'gl_Position.xy += posFixup.zw * gl_Position.ww; gl_Position.z = gl_Position.z * 2.0 - gl_Position.w')
    return '\n'.join(lines) + '\n#line 1\n'


def shader_blob(effect, stage):
    code = (prologue(effect, stage) + open(os.path.join(HERE, '%s.%s' % (effect['stem'], stage)), encoding='ascii').read())
    code = code.encode('ascii')
    out = struct.pack('<?i', stage == 'vert', len(code)) + code
    regs, units, _ = layout(effect)
    index = {name: i for i, (name, kind) in enumerate(effect['params'])}
    samplers = [] if stage == 'vert' else [(n, k) for n, k in effect['params'] if k.startswith('tex2d')]
    out += struct.pack('<B', len(samplers))
    for name, kind in samplers:
        unit = units[name]
        out += struct.pack('<BBB', 0, unit, unit)  # Sampler2D, texture slot, sampler slot
        if kind.endswith(':clamp'):
            # AddressU/V/W Clamp, border colour, TextureFilter.Linear, anisotropy, max mip level, mip bias
            out += struct.pack('<?BBB4BBiif', True, 1, 1, 1, 0, 0, 0, 0, 0, 4, 0, 0.0)
        else:
            out += struct.pack('<?', False)
        out += s7(name) + struct.pack('<B', index[name])
    out += struct.pack('<BB', 1, 0)  # one constant buffer: number 0
    attributes = effect['attributes'] if stage == 'vert' else []
    out += struct.pack('<B', len(attributes))
    for attr, usage, idx in attributes:
        out += s7(attr) + struct.pack('<BBh', usage, idx, 0)
    return out


def mgfx(effect):
    regs, units, count = layout(effect)
    params = effect['params']
    body = struct.pack('<i', 1) + s7(UNIFORMS) + struct.pack('<h', max(count, 1) * 16)
    cparams = [(i, regs[n]) for i, (n, k) in enumerate(params) if n in regs]
    body += struct.pack('<i', len(cparams))
    for i, reg in cparams:
        body += struct.pack('<iH', i, reg * 16)
    body += struct.pack('<i', 2) + shader_blob(effect, 'vert') + shader_blob(effect, 'frag')
    body += struct.pack('<i', len(params))
    for name, kind in params:
        cls, typ, rows, cols, _ = KINDS[kind.split(':')[0]]
        body += struct.pack('<BB', cls, typ) + s7(name) + s7('') + struct.pack('<iBB', 0, rows, cols)
        body += struct.pack('<ii', 0, 0)  # no elements, no struct members
        if typ in (1, 3):
            body += struct.pack('<%df' % (rows * cols), *([0.0] * (rows * cols)))
    body += struct.pack('<i', 1) + s7(effect['technique']) + struct.pack('<i', 0)
    body += struct.pack('<i', 1) + s7('P0') + struct.pack('<i', 0) + struct.pack('<ii', 0, 1) + struct.pack('<???', False, False, False)
    key = zlib.crc32(body) & 0x7fffffff
    return b'MGFX' + struct.pack('<BBi', 10, 0, key) + body + b'MGFX'


def xnb(blob):
    reader = 'Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework'
    # one type reader (its name, version 0), no shared resources, then the effect as object of reader 1
    content = bytes([1]) + s7(reader) + struct.pack('<i', 0) + bytes([0]) + bytes([1])
    content += struct.pack('<i', len(blob)) + blob
    return b'XNBd' + struct.pack('<BBi', 5, 0, 10 + len(content)) + content


def main():
    for effect in EFFECTS:
        blob = mgfx(effect)
        data = xnb(blob) if effect['out'].endswith('.xnb') else blob
        path = os.path.join(ROOT, effect['out'])
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, 'wb') as f:
            f.write(data)
        print('%s: %d bytes' % (effect['out'], len(data)))


if __name__ == '__main__':
    main()
