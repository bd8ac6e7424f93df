/*
 * Holds one particle's state. Initialize attaches the game and leaves the particle dead and white.
 * CreatePulse fills in the motion and colour values and marks it alive. Update then advances it
 * once per call, scaled by the game's static frame-time values. It marks itself dead once alpha or
 * either scale component drops below zero.
 */
using UnityEngine;

namespace Crossfire
{
	public struct ParticleStruct
	{
		public Vector2 position;
		public Vector2 direction;
		public float speed;
		public float friction;
		public float decay; // decay in alpha per unit of frame time
		public Vector2 growth;
		public float alpha;
		public Color color;
		public Vector2 scale;
		public float rotation;
		public float rot_speed;
		/// <summary>
		/// Update picks a new random hue between hue_min and hue_max on every call, so the colour
		/// flickers within this range.
		/// </summary>
		public float hue_min;
		public float hue_max;
		public float saturation;
		public int tex_index;
		public bool alive; // active status
		
		public CrossfireGame game;
		
		//-------------------------------------------Initialize-------------------------------------------//
		
		public void Initialize (CrossfireGame g)
		{
			this.game = g;
			this.alive = false;
			this.color = Color.white;
		}

		public void Create (Vector2 pos, Vector2 dir, float spd, float dcy,float frc, float rot, float rot_spd, Vector2 scl, Vector2 grw, Color clr, float a, int tx)
		{
			
		}
		
		public void CreatePulse (Vector2 pos, Vector2 dir, float spd, float dcy,float frc, float rot, float rot_spd, Vector2 scl, Vector2 grw, float ch_min, float ch_max, float cs, float a, int tx)
		{	
			position = pos;
			alpha = a;
			hue_min = ch_min;
			hue_max = ch_max;
			saturation = cs;
			decay = dcy;
			speed = spd;
			friction = frc;
			direction = dir;
			rotation = rot;
			rot_speed = rot_spd;
			scale.x = scl.x;
			scale.y = scl.y;
			growth = grw;
			alive = true;
			tex_index = tx;
		}
	
		
		public void Destroy ()
		{
			this.alive = false;
		}
		
		//-------------------------------------------Update-------------------------------------------//
		
		public void Update ()
		{				
			// Decrease alpha by the decay factor.
			this.alpha -= CrossfireGame.FRAMETIME_ACTUAL * this.decay;
			
			// Update color
			this.color = HSBColor.ConvertToColor(Random.Range (this.hue_min, this.hue_max), this.saturation, 1);
			if(this.alpha < 1){
				// An alpha of 0.5 gives 1 - 0.5 * 0.5 = 0.75, so the visible fade starts slowly
				// and speeds up near zero.
				this.color.a = Mathf.Min(1f, 1f - (1f - this.alpha) * (1f - this.alpha));
			}

			// Slow the particle by the friction factor.
			this.speed = Mathf.Max (this.speed - (this.friction + this.friction * this.speed) * CrossfireGame.FRAMETIME_RATIO,0f);

			// Update position according to speed normalized to drawing framerate:
			this.position.x = this.position.x + this.direction.x * this.speed * CrossfireGame.FRAMETIME_RATIO;
			// Speed was already slowed by friction above: friction 0.1, speed 10 and ratio 1 give
			// 10 - 1.1 = 8.9, which is the speed used here.
			this.position.y = this.position.y + this.direction.y * this.speed * CrossfireGame.FRAMETIME_RATIO;
			
			// Grow or shrink the particle's size.
			this.scale.x = this.scale.x + this.growth.x * CrossfireGame.FRAMETIME_RATIO;
			this.scale.y = this.scale.y + this.growth.y * CrossfireGame.FRAMETIME_RATIO;
			
			// Rotate the particle by the rotation speed amount.
			if(this.rot_speed != 0f){
				// With a negative rot_speed the C# remainder stays negative, so rotation lies
				// within (-2π, 2π).
				this.rotation = ( this.rotation + (this.rot_speed * CrossfireGame.FRAMETIME_RATIO ) ) % (2f * Mathf.PI);
			}
			
			// This check comes after movement, so a dying particle still moves during its final
			// update.
			if (this.alpha < 0 || this.scale.x < 0 || this.scale.y < 0)
			{
				this.Destroy ();
				return;
			}
		}
	}
}
