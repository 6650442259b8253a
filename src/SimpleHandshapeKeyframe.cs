/*
 * Keyframe that poses a Mao's hand from hand shape definitions, optionally mixing a secondary
 * shape into the primary by handshapeLerp.
 */
using UnityEngine;

public class SimpleHandshapeKeyframe : SimpleKeyframe {

	HandShapeDef _compiledHandshape;
	HandShapeDef CompiledHandshape{
		get{
			// The mix is computed on first use and cached, so later changes to the three fields
			// don't affect it.
			if(_compiledHandshape == null)
			{
				if(secondaryHandshape == null)
					_compiledHandshape = handshape;
				else _compiledHandshape = HandShapeDef.Lerp(handshape, secondaryHandshape, handshapeLerp);
			}
			return _compiledHandshape;
		}
	}

	public HandShapeDef handshape;
	public HandShapeDef secondaryHandshape;
	public float handshapeLerp;
	
	public override void Interpolate (object target, SimpleKeyframe to, float lerp)
	{
		Mao mao = (Mao)target;
		if(to == null)
		{
			// With no next keyframe, only the primary shape is applied.
			handshape.Apply(mao);
		}else {
			HandShapeDef.Lerp(CompiledHandshape, ((SimpleHandshapeKeyframe)to).CompiledHandshape, lerp).Apply(mao);
		}
	}
	
	public override SimpleKeyframe Copy (float from, float to)
	{
		return new SimpleHandshapeKeyframe(){ startTime = from, endTime = to, tween = this.tween, handshape = this.handshape,
			secondaryHandshape = this.secondaryHandshape, handshapeLerp = handshapeLerp,
		};
	}
}
