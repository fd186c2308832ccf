#ifdef GL_ES
precision mediump float;
#endif

// The sprite's colour times the alpha of the mask in slot 1: dug texels are transparent.
uniform sampler2D SpriteTexture;
uniform sampler2D Mask;

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(SpriteTexture, vTexCoord0.xy) * vFrontColor * texture2D(Mask, vTexCoord0.xy).a;
}
