varying vec3 v_WorldPos;
varying vec3 v_Normal;
varying vec2 v_TexCoord;

void main()
{
	vec4 tex = texture2D(ColorMap, v_TexCoord);
	float sun = 1.0;
	if (dot(LightDirection, LightDirection) > 0.0 && dot(v_Normal, v_Normal) > 0.0)
		sun = max(dot(normalize(v_Normal), -normalize(LightDirection)), 0.0);
	vec3 light = min(LightColor * (AmbientColor + DiffuseColor * sun), vec3(1.0));
	vec3 toSky = v_WorldPos - CameraPosition;
	float up = dot(toSky, toSky) > 0.0 ? normalize(toSky).y : 1.0;
	gl_FragColor = vec4(tex.rgb * light, tex.a * smoothstep(-0.1, 0.0, up));
}
