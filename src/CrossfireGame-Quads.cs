/*
 * Appends textured, coloured quads to a shared batch held in the vertices, colors and UVs arrays,
 * and fills a table of metric records. Each draw method first subtracts SCREEN_CENTER from the
 * position and negates y, giving a centred frame where y grows upward. It then writes four corners
 * at slot quadIndex * 4, gives all four the same z_offset (which grows by z_offset_inc per quad),
 * copies UVs from the atlas_left_top / atlas_right_bottom rectangle for tex_index, and advances
 * quadIndex. When the batch lacks room, a call writes nothing and leaves quadIndex and z_offset
 * unchanged. Corner order is bottom-left, top-left, top-right, bottom-right in the unrotated local
 * frame in every method, so per-vertex UV and alpha choices line up across methods.
 */
using UnityEngine;

namespace Crossfire
{
	public partial class CrossfireGame
	{
		/// <summary>
		/// Draws one quad of half-width w and half-height h centred on position, turned by rotation
		/// radians, with its alpha replaced by a. Each corner is the local offset (±w, ±h)
		/// multiplied by [cos sin; -sin cos], which turns it clockwise in the y-up frame for a
		/// positive angle. Example at rotation 0 with w = 10, h = 5 and a centred position of (0,
		/// 0): the corners come out (-10,-5), (-10,5), (10,5), (10,-5). Color is a struct passed by
		/// value, so setting color.a changes only this call's copy.
		/// </summary>
		public void DrawQuadUIRotated(Vector2 position, float w, float h, float rotation, Color color, float a, int tex_index)
		{
			position.x = position.x - SCREEN_CENTER.x;
			position.y = position.y - SCREEN_CENTER.y;
			// The capacity test drops the quad silently once every slot is used: no array,
			// quadIndex or z_offset is touched, and the caller gets no signal.
			if (quadIndex >= numTotalQuads)
				return;
			float sin = Mathf.Sin(rotation);
			float cos = Mathf.Cos(rotation);
			color.a = a;
			// Four consecutive slots per quad. The arrays must hold at least numTotalQuads * 4
			// entries for the check above to keep these indexes in range.
			int vertex = quadIndex * 4;
			this.vertices[vertex].x = (position.x - cos * w - sin * h);
			this.vertices[vertex + 1].x = (position.x - cos * w + sin * h);
			this.vertices[vertex + 2].x = (position.x + cos * w + sin * h);
			this.vertices[vertex + 3].x = (position.x + cos * w - sin * h);
			// y is built from -position.y, so a screen y that grows downward becomes a y that
			// grows upward.
			this.vertices[vertex].y = (-position.y - cos * h + sin * w);
			this.vertices[vertex + 1].y = (-position.y + cos * h + sin * w);
			this.vertices[vertex + 2].y = (-position.y + cos * h - sin * w);
			this.vertices[vertex + 3].y = (-position.y - cos * h - sin * w);
			// z_offset is advanced before it is used, so each quad gets a depth one step past the
			// previous quad's, and all four of its corners share that depth.
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			// All four corners share one colour, so the quad has a uniform tint and alpha.
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			// U follows the columns: the left corners v0 and v1 take atlas_left_top.x, and the
			// right corners v2 and v3 take atlas_right_bottom.x. V follows the rows: the top
			// corners v1 and v2 take atlas_left_top.y, and the bottom corners v0 and v3 take
			// atlas_right_bottom.y. The cell's left_top corner therefore lands on the quad's
			// top-left corner.
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 2].y = this.atlas_left_top[tex_index].y;
			this.UVs[vertex + 3].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex + 1].y = this.atlas_left_top[tex_index].y;
			++this.quadIndex;
		}

		/// <summary>
		/// Geometry, colour, alpha override and depth match DrawQuadUIRotated exactly; only the V
		/// coordinates differ, giving a top-to-bottom mirror of the atlas cell.
		/// </summary>
		public void DrawQuadUIRotatedFlip(Vector2 position, float w, float h, float rotation, Color color, float a, int tex_index)
		{
			position.x = position.x - SCREEN_CENTER.x;
			position.y = position.y - SCREEN_CENTER.y;
			if (quadIndex >= numTotalQuads)
				return;
			float sin = Mathf.Sin(rotation);
			float cos = Mathf.Cos(rotation);
			color.a = a;
			int vertex = quadIndex * 4;
			this.vertices[vertex].x = (position.x - cos * w - sin * h);
			this.vertices[vertex + 1].x = (position.x - cos * w + sin * h);
			this.vertices[vertex + 2].x = (position.x + cos * w + sin * h);
			this.vertices[vertex + 3].x = (position.x + cos * w - sin * h);
			this.vertices[vertex].y = (-position.y - cos * h + sin * w);
			this.vertices[vertex + 1].y = (-position.y + cos * h + sin * w);
			this.vertices[vertex + 2].y = (-position.y + cos * h - sin * w);
			this.vertices[vertex + 3].y = (-position.y - cos * h - sin * w);
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			// The V rows are swapped: the top corners v1 and v2 take atlas_right_bottom.y, and the
			// bottom corners v0 and v3 take atlas_left_top.y. U is unchanged, so the image is
			// mirrored vertically only.
			this.UVs[vertex].y = this.atlas_left_top[tex_index].y;
			this.UVs[vertex + 1].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex + 2].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex + 3].y = this.atlas_left_top[tex_index].y;
			++this.quadIndex;
		}
		
		/// <summary>
		/// Builds a vertical bar from three stacked quads that share one atlas cell: a bottom cap,
		/// a stretchable body and a top cap, each 2 * scale.x wide. The cell is split at the
		/// midpoint of its V range. The bottom cap samples from atlas_right_bottom.y to the
		/// midpoint, the body samples only the midpoint row, and the top cap samples from the
		/// midpoint to atlas_left_top.y. The body starts at position and extends height upward in
		/// the y-up frame; the caps add scale.y below and above it.
		/// </summary>
		public void DrawBarVertical (Vector2 position, Vector2 scale, float height, Color color, int tex_index)
		{
			position.x = (position.x - SCREEN_CENTER.x);
			position.y = (position.y - SCREEN_CENTER.y);
			// The bar needs three slots, so it is drawn only while quadIndex + 2 is still a valid
			// slot. Example with numTotalQuads = 100: quadIndex 97 passes and fills slots 97, 98
			// and 99, while quadIndex 98 returns. A bar is never drawn partially.
			if (this.quadIndex >= this.numTotalQuads - 2)
				return;
			int vertex = this.quadIndex * 4;
			this.vertices[vertex].x = position.x - scale.x;
			this.vertices[vertex + 1].x = position.x - scale.x;
			this.vertices[vertex + 2].x = position.x + scale.x;
			this.vertices[vertex + 3].x = position.x + scale.x;
			// Bottom cap runs from scale.y below the anchor up to the anchor itself.
			this.vertices[vertex].y = -position.y - scale.y;
			this.vertices[vertex + 1].y = -position.y;
			this.vertices[vertex + 2].y = -position.y;
			this.vertices[vertex + 3].y = -position.y - scale.y;
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			// Midpoint of the cell's V range. The cap's inner edge (v1, v2) samples it, and the
			// outer edge (v0, v3) samples atlas_right_bottom.y.
			this.UVs[vertex + 2].y = (this.atlas_left_top[tex_index].y + this.atlas_right_bottom[tex_index].y) * 0.5f;
			this.UVs[vertex + 3].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex + 1].y = this.UVs[vertex + 2].y;
			++this.quadIndex;
			// Second quad, the body, takes the next four slots and its own depth step.
			vertex = this.quadIndex * 4;
			this.vertices[vertex].x = position.x - scale.x;
			this.vertices[vertex + 1].x = position.x - scale.x;
			this.vertices[vertex + 2].x = position.x + scale.x;
			this.vertices[vertex + 3].x = position.x + scale.x;
			// The body spans from the anchor to height above it. Example: anchor y 0, height 20
			// and scale.y 4 give a bottom cap from -4 to 0, a body from 0 to 20 and a top cap from
			// 20 to 24, 28 units in total.
			this.vertices[vertex].y = -position.y;
			this.vertices[vertex + 1].y = -position.y + height;
			this.vertices[vertex + 2].y = -position.y + height;
			this.vertices[vertex + 3].y = -position.y;
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			// All four body corners sample the same midpoint V, so one row of texels is stretched
			// over the whole body height. The body's length never distorts the caps.
			this.UVs[vertex + 2].y = (this.atlas_left_top[tex_index].y + this.atlas_right_bottom[tex_index].y) * 0.5f;
			this.UVs[vertex + 3].y = this.UVs[vertex + 2].y;
			this.UVs[vertex].y = this.UVs[vertex + 2].y;
			this.UVs[vertex + 1].y = this.UVs[vertex + 2].y;
			++this.quadIndex;
			// Third quad, the top cap, sits directly on the body's upper edge.
			vertex = this.quadIndex * 4;
			this.vertices[vertex].x = position.x - scale.x;
			this.vertices[vertex + 1].x = position.x - scale.x;
			this.vertices[vertex + 2].x = position.x + scale.x;
			this.vertices[vertex + 3].x = position.x + scale.x;
			this.vertices[vertex].y = -position.y + height;
			this.vertices[vertex + 1].y = -position.y + height + scale.y;
			this.vertices[vertex + 2].y = -position.y + height + scale.y;
			this.vertices[vertex + 3].y = -position.y + height;
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			// Mirror of the bottom cap's mapping: the edge touching the body (v0, v3) samples the
			// midpoint, and the outer edge (v1, v2) samples atlas_left_top.y. Both seams around
			// the body therefore use the midpoint row.
			this.UVs[vertex + 2].y = this.atlas_left_top[tex_index].y;
			this.UVs[vertex + 3].y = (this.atlas_left_top[tex_index].y + this.atlas_right_bottom[tex_index].y) * 0.5f;
			this.UVs[vertex].y = this.UVs[vertex + 3].y;
			this.UVs[vertex + 1].y = this.atlas_left_top[tex_index].y;
			++this.quadIndex;
		}

		/// <summary>
		/// Draws a rotated quad of half-extents scale with the same corner formula as
		/// DrawQuadUIRotated, keeping color's own alpha. It then sets alpha to zero on two adjacent
		/// corners chosen by dir, so the vertex alpha runs from color.a on one edge to zero on the
		/// opposite edge.
		/// </summary>
		public void DrawQuadRotatedFaded(Vector2 position, Vector2 scale, float rotation, Color color, int tex_index, int dir)
		{
			position.x = position.x - SCREEN_CENTER.x;
			position.y = position.y - SCREEN_CENTER.y;
			if (this.quadIndex >= this.numTotalQuads)
				return;
			float sin = Mathf.Sin(rotation);
			float cos = Mathf.Cos(rotation);
			int vertex = this.quadIndex * 4;
			this.vertices[vertex].x = position.x - cos * scale.x - sin * scale.y;
			this.vertices[vertex + 1].x = position.x - cos * scale.x + sin * scale.y;
			this.vertices[vertex + 2].x = position.x + cos * scale.x + sin * scale.y;
			this.vertices[vertex + 3].x = position.x + cos * scale.x - sin * scale.y;
			this.vertices[vertex].y = -position.y - cos * scale.y + sin * scale.x;
			this.vertices[vertex + 1].y = -position.y + cos * scale.y + sin * scale.x;
			this.vertices[vertex + 2].y = -position.y + cos * scale.y - sin * scale.x;
			this.vertices[vertex + 3].y = -position.y - cos * scale.y - sin * scale.x;
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			// Corner pairs per dir, in the unrotated local frame: 0 zeroes v0 and v1 (the -scale.x
			// edge), 1 zeroes v1 and v2 (the +scale.y edge), 2 zeroes v2 and v3 (the +scale.x
			// edge), and 3 zeroes v3 and v0 (the -scale.y edge). Any other value leaves all four
			// corners at color, so nothing fades. This must come after the colour fill above,
			// which would otherwise overwrite the zeroed alphas.
			switch (dir)
			{
				case 0:
					this.colors[vertex].a = this.colors[vertex + 1].a = 0.0f;
					break;
				case 1:
					this.colors[vertex + 1].a = this.colors[vertex + 2].a = 0.0f;
					break;
				case 2:
					this.colors[vertex + 2].a = this.colors[vertex + 3].a = 0.0f;
					break;
				case 3:
					this.colors[vertex + 3].a = this.colors[vertex].a = 0.0f;
					break;
			}
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 2].y = this.atlas_left_top[tex_index].y;
			this.UVs[vertex + 3].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex].y = this.atlas_right_bottom[tex_index].y;
			this.UVs[vertex + 1].y = this.atlas_left_top[tex_index].y;
			++this.quadIndex;
		}

		/// <summary>
		/// Draws an unrotated quad spanning 2 * scale.x by 2 * scale.y around position, using color
		/// unchanged. flip selects either the UV layout of DrawQuadUIRotated or the vertically
		/// mirrored layout of DrawQuadUIRotatedFlip.
		/// </summary>
		public void DrawQuadFlip(Vector2 position, Vector2 scale, Color color, int tex_index, bool flip)
		{
			// The centred coordinates go into locals instead of back into position; the corners
			// come out the same as in the other methods.
			float x = position.x - SCREEN_CENTER.x;
			float y = position.y - SCREEN_CENTER.y;
			if (this.quadIndex >= this.numTotalQuads)
				return;
			int vertex = this.quadIndex * 4;
			this.vertices[vertex].x = x - scale.x;
			this.vertices[vertex + 1].x = x - scale.x;
			this.vertices[vertex + 2].x = x + scale.x;
			this.vertices[vertex + 3].x = x + scale.x;
			this.vertices[vertex].y = -y - scale.y;
			this.vertices[vertex + 1].y = -y + scale.y;
			this.vertices[vertex + 2].y = -y + scale.y;
			this.vertices[vertex + 3].y = -y - scale.y;
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			if (!flip)
			{
				this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex + 2].y = this.atlas_left_top[tex_index].y;
				this.UVs[vertex + 3].y = this.atlas_right_bottom[tex_index].y;
				this.UVs[vertex].y = this.atlas_right_bottom[tex_index].y;
				this.UVs[vertex + 1].y = this.atlas_left_top[tex_index].y;
			}
			else
			{
				// In the flipped case the top and bottom corners swap V rows while U stays the
				// same, so the mirror is top-to-bottom only.
				this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex].y = this.atlas_left_top[tex_index].y;
				this.UVs[vertex + 1].y = this.atlas_right_bottom[tex_index].y;
				this.UVs[vertex + 2].y = this.atlas_right_bottom[tex_index].y;
				this.UVs[vertex + 3].y = this.atlas_left_top[tex_index].y;
			}
			++this.quadIndex;
		}
	
		/// <summary>
		/// Draws an unrotated quad whose height is scaled by partial around its centre line while
		/// its width stays 2 * scale.x. It samples a V band of the atlas cell chosen by weights
		/// derived from the same fraction. partial = 1 gives the full 2 * scale.y height, and
		/// partial = 0 collapses the quad to zero height.
		/// </summary>
		public void DrawQuadPartial(Vector2 position, Vector2 scale, Color color, float partial, int tex_index, bool flip)
		{
			position.x = position.x - SCREEN_CENTER.x;
			position.y = position.y - SCREEN_CENTER.y;
			if (this.quadIndex >= this.numTotalQuads)
				return;
			int vertex = this.quadIndex * 4;
			this.vertices[vertex].x = position.x - scale.x;
			this.vertices[vertex + 1].x = position.x - scale.x;
			this.vertices[vertex + 2].x = position.x + scale.x;
			this.vertices[vertex + 3].x = position.x + scale.x;
			// Only y is scaled. Example: scale.y = 10, partial = 0.5 and a centred position y of 0
			// give corners at y = -5 and y = 5.
			this.vertices[vertex].y = -position.y - scale.y * partial;
			this.vertices[vertex + 1].y = -position.y + scale.y * partial;
			this.vertices[vertex + 2].y = -position.y + scale.y * partial;
			this.vertices[vertex + 3].y = -position.y - scale.y * partial;
			this.z_offset += this.z_offset_inc;
			this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
			this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
			// The weights are 0.5 - partial / 2 and 0.5 + partial / 2, symmetric about 0.5.
			// partial 1 gives 0 and 1, partial 0.5 gives 0.25 and 0.75, and partial 0 gives 0.5
			// for both, so v_top equals v_bottom. Values of partial outside 0..1 push the weights
			// outside 0..1 too.
			float v_top = WeightedAverage(this.atlas_left_top[tex_index].y, this.atlas_right_bottom[tex_index].y, 0.5f - partial * 0.5f);
			float v_bottom = WeightedAverage(this.atlas_left_top[tex_index].y, this.atlas_right_bottom[tex_index].y, 0.5f + partial * 0.5f);
			// Unflipped, the top corners v1 and v2 take v_top. Flipped, they take v_bottom
			// instead, mirroring the band vertically.
			if (!flip)
			{
				this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex + 2].y = v_top;
				this.UVs[vertex + 3].y = v_bottom;
				this.UVs[vertex].y = v_bottom;
				this.UVs[vertex + 1].y = v_top;
			}
			else
			{
				this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
				this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
				this.UVs[vertex].y = v_top;
				this.UVs[vertex + 1].y = v_bottom;
				this.UVs[vertex + 2].y = v_bottom;
				this.UVs[vertex + 3].y = v_top;
			}
			++this.quadIndex;
		}
		
	/// <summary>
	/// Combines the rotation of DrawQuadRotatedFaded with the partial height of DrawQuadPartial.
	/// partial multiplies every scale.y term before rotation, so the quad shrinks along its own
	/// local height axis rather than along screen y. Colour is used unchanged, and the V band and
	/// flip handling match DrawQuadPartial.
	/// </summary>
	public void DrawQuadPartialRotated(Vector2 position, Vector2 scale, float rotation, Color color, float partial, int tex_index, bool flip)
	{
		position.x = position.x - SCREEN_CENTER.x;
		position.y = position.y - SCREEN_CENTER.y;
		if (this.quadIndex >= this.numTotalQuads)
			return;
		float sin = Mathf.Sin(rotation);
		float cos = Mathf.Cos(rotation);
		int vertex = this.quadIndex * 4;
		// With partial = 1 these lines equal the plain rotated quad. With partial = 0 the quad
		// collapses to a line along its rotated width axis.
		this.vertices[vertex].x = position.x - cos * scale.x - sin * scale.y * partial;
		this.vertices[vertex + 1].x = position.x - cos * scale.x + sin * scale.y * partial;
		this.vertices[vertex + 2].x = position.x + cos * scale.x + sin * scale.y * partial;
		this.vertices[vertex + 3].x = position.x + cos * scale.x - sin * scale.y * partial;
		this.vertices[vertex].y = -position.y - cos * scale.y * partial + sin * scale.x;
		this.vertices[vertex + 1].y = -position.y + cos * scale.y * partial + sin * scale.x;
		this.vertices[vertex + 2].y = -position.y + cos * scale.y * partial - sin * scale.x;
		this.vertices[vertex + 3].y = -position.y - cos * scale.y * partial - sin * scale.x;
		this.z_offset += this.z_offset_inc;
		this.vertices[vertex].z = this.vertices[vertex + 1].z = this.vertices[vertex + 2].z = this.vertices[vertex + 3].z = this.z_offset;
		this.colors[vertex] = this.colors[vertex + 1] = this.colors[vertex + 2] = this.colors[vertex + 3] = color;
		// The band weights depend only on partial, not on rotation, so for the same partial the
		// sampled texture band matches DrawQuadPartial.
		float v_top = WeightedAverage(this.atlas_left_top[tex_index].y, this.atlas_right_bottom[tex_index].y, 0.5f - partial * 0.5f);
		float v_bottom = WeightedAverage(this.atlas_left_top[tex_index].y, this.atlas_right_bottom[tex_index].y, 0.5f + partial * 0.5f);
		if (!flip)
		{
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 2].y = v_top;
			this.UVs[vertex + 3].y = v_bottom;
			this.UVs[vertex].y = v_bottom;
			this.UVs[vertex + 1].y = v_top;
		}
		else
		{
			this.UVs[vertex].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 1].x = this.atlas_left_top[tex_index].x;
			this.UVs[vertex + 2].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex + 3].x = this.atlas_right_bottom[tex_index].x;
			this.UVs[vertex].y = v_top;
			this.UVs[vertex + 1].y = v_bottom;
			this.UVs[vertex + 2].y = v_bottom;
			this.UVs[vertex + 3].y = v_top;
		}
		++this.quadIndex;
	}
		/// <summary>
		/// Fills char_infos with fixed metric records. Every entry from 0 to NUM_TEXT_CHARS - 1 is
		/// zeroed first; then a selected set of indices between 32 and 96 receives its x, y, width,
		/// height, xoffset, yoffset and xadvance values. The array needs at least NUM_TEXT_CHARS
		/// entries and more than 96, or an index write throws IndexOutOfRangeException.
		/// </summary>
		public void InitCharInfo()
		{
			// Zeroing first matters because only some indices are assigned below. Without it,
			// unlisted entries would keep whatever they held before, including values from an
			// earlier call.
			for (int index = 0; index < NUM_TEXT_CHARS; ++index)
			{
				this.char_infos[index].x = 0;
				this.char_infos[index].y = 0;
				this.char_infos[index].width = 0;
				this.char_infos[index].height = 0;
				this.char_infos[index].xoffset = 0;
				this.char_infos[index].yoffset = 0;
				this.char_infos[index].xadvance = 0;
			}
			// Each block below overwrites one zeroed entry with literal table data and no
			// computation, so editing a block affects only that index.
			this.char_infos[32].x = 379;
			this.char_infos[32].y = 0;
			this.char_infos[32].width = 3;
			this.char_infos[32].height = 3;
			this.char_infos[32].xoffset = -1;
			this.char_infos[32].yoffset = 79;
			this.char_infos[32].xadvance = 59;
			this.char_infos[33].x = 361;
			this.char_infos[33].y = 0;
			this.char_infos[33].width = 17;
			this.char_infos[33].height = 52;
			this.char_infos[33].xoffset = -1;
			this.char_infos[33].yoffset = 29;
			this.char_infos[33].xadvance = 25;
			this.char_infos[34].x = 281;
			this.char_infos[34].y = 318;
			this.char_infos[34].width = 37;
			this.char_infos[34].height = 21;
			this.char_infos[34].xoffset = -1;
			this.char_infos[34].yoffset = 20;
			this.char_infos[34].xadvance = 45;
			// Indices 35 to 38 are skipped, so they stay zeroed by the loop.
			this.char_infos[39].x = 319;
			this.char_infos[39].y = 318;
			this.char_infos[39].width = 17;
			this.char_infos[39].height = 21;
			this.char_infos[39].xoffset = -1;
			this.char_infos[39].yoffset = 20;
			this.char_infos[39].xadvance = 25;
			this.char_infos[43].x = 60;
			this.char_infos[43].y = 328;
			this.char_infos[43].width = 52;
			this.char_infos[43].height = 52;
			this.char_infos[43].xoffset = -1;
			this.char_infos[43].yoffset = 29;
			this.char_infos[43].xadvance = 59;
			this.char_infos[44].x = 263;
			this.char_infos[44].y = 318;
			this.char_infos[44].width = 17;
			this.char_infos[44].height = 27;
			this.char_infos[44].xoffset = -1;
			this.char_infos[44].yoffset = 64;
			this.char_infos[44].xadvance = 25;
			this.char_infos[45].x = 176;
			this.char_infos[45].y = 371;
			this.char_infos[45].width = 32;
			this.char_infos[45].height = 12;
			this.char_infos[45].xoffset = -1;
			this.char_infos[45].yoffset = 49;
			this.char_infos[45].xadvance = 40;
			this.char_infos[46].x = 355;
			this.char_infos[46].y = 318;
			this.char_infos[46].width = 17;
			this.char_infos[46].height = 17;
			this.char_infos[46].xoffset = -1;
			this.char_infos[46].yoffset = 64;
			this.char_infos[46].xadvance = 25;
			this.char_infos[47].x = 0;
			this.char_infos[47].y = 116;
			this.char_infos[47].width = 62;
			this.char_infos[47].height = 52;
			this.char_infos[47].xoffset = -1;
			this.char_infos[47].yoffset = 29;
			this.char_infos[47].xadvance = 69;
			this.char_infos[48].x = 63;
			this.char_infos[48].y = 106;
			this.char_infos[48].width = 62;
			this.char_infos[48].height = 52;
			this.char_infos[48].xoffset = -1;
			this.char_infos[48].yoffset = 29;
			this.char_infos[48].xadvance = 69;
			this.char_infos[49].x = 214;
			this.char_infos[49].y = 318;
			this.char_infos[49].width = 17;
			this.char_infos[49].height = 52;
			this.char_infos[49].xoffset = -1;
			this.char_infos[49].yoffset = 29;
			this.char_infos[49].xadvance = 25;
			this.char_infos[50].x = 189;
			this.char_infos[50].y = 106;
			this.char_infos[50].width = 62;
			this.char_infos[50].height = 52;
			this.char_infos[50].xoffset = -1;
			this.char_infos[50].yoffset = 29;
			this.char_infos[50].xadvance = 69;
			this.char_infos[51].x = 235;
			this.char_infos[51].y = 0;
			this.char_infos[51].width = 62;
			this.char_infos[51].height = 52;
			this.char_infos[51].xoffset = -1;
			this.char_infos[51].yoffset = 29;
			this.char_infos[51].xadvance = 69;
			this.char_infos[52].x = 315;
			this.char_infos[52].y = 106;
			this.char_infos[52].width = 62;
			this.char_infos[52].height = 52;
			this.char_infos[52].xoffset = -1;
			this.char_infos[52].yoffset = 29;
			this.char_infos[52].xadvance = 64;
			this.char_infos[53].x = 0;
			this.char_infos[53].y = 169;
			this.char_infos[53].width = 62;
			this.char_infos[53].height = 52;
			this.char_infos[53].xoffset = -2;
			this.char_infos[53].yoffset = 29;
			this.char_infos[53].xadvance = 69;
			this.char_infos[54].x = 63;
			this.char_infos[54].y = 159;
			this.char_infos[54].width = 62;
			this.char_infos[54].height = 52;
			this.char_infos[54].xoffset = -1;
			this.char_infos[54].yoffset = 29;
			this.char_infos[54].xadvance = 69;
			this.char_infos[55].x = 126;
			this.char_infos[55].y = 159;
			this.char_infos[55].width = 62;
			this.char_infos[55].height = 52;
			this.char_infos[55].xoffset = -1;
			this.char_infos[55].yoffset = 29;
			this.char_infos[55].xadvance = 69;
			this.char_infos[56].x = 189;
			this.char_infos[56].y = 159;
			this.char_infos[56].width = 62;
			this.char_infos[56].height = 52;
			this.char_infos[56].xoffset = -1;
			this.char_infos[56].yoffset = 29;
			this.char_infos[56].xadvance = 69;
			this.char_infos[57].x = 252;
			this.char_infos[57].y = 159;
			this.char_infos[57].width = 62;
			this.char_infos[57].height = 52;
			this.char_infos[57].xoffset = -1;
			this.char_infos[57].yoffset = 29;
			this.char_infos[57].xadvance = 69;
			this.char_infos[58].x = 232;
			this.char_infos[58].y = 318;
			this.char_infos[58].width = 17;
			this.char_infos[58].height = 52;
			this.char_infos[58].xoffset = -1;
			this.char_infos[58].yoffset = 29;
			this.char_infos[58].xadvance = 25;
			this.char_infos[59].x = 0;
			this.char_infos[59].y = 0;
			this.char_infos[59].width = 17;
			this.char_infos[59].height = 62;
			this.char_infos[59].xoffset = -1;
			this.char_infos[59].yoffset = 29;
			this.char_infos[59].xadvance = 25;
			this.char_infos[60].x = 0;
			this.char_infos[60].y = 328;
			this.char_infos[60].width = 59;
			this.char_infos[60].height = 52;
			this.char_infos[60].xoffset = -1;
			this.char_infos[60].yoffset = 29;
			this.char_infos[60].xadvance = 67;
			// Index 61 is not assigned, so it stays zeroed.
			this.char_infos[62].x = 315;
			this.char_infos[62].y = 265;
			this.char_infos[62].width = 59;
			this.char_infos[62].height = 52;
			this.char_infos[62].xoffset = -1;
			this.char_infos[62].yoffset = 29;
			this.char_infos[62].xadvance = 67;
			this.char_infos[63].x = 166;
			this.char_infos[63].y = 318;
			this.char_infos[63].width = 47;
			this.char_infos[63].height = 52;
			this.char_infos[63].xoffset = -1;
			this.char_infos[63].yoffset = 29;
			this.char_infos[63].xadvance = 54;
			this.char_infos[65].x = 0;
			this.char_infos[65].y = 222;
			this.char_infos[65].width = 62;
			this.char_infos[65].height = 52;
			this.char_infos[65].xoffset = -1;
			this.char_infos[65].yoffset = 29;
			this.char_infos[65].xadvance = 69;
			this.char_infos[66].x = 63;
			this.char_infos[66].y = 212;
			this.char_infos[66].width = 62;
			this.char_infos[66].height = 52;
			this.char_infos[66].xoffset = -1;
			this.char_infos[66].yoffset = 29;
			this.char_infos[66].xadvance = 69;
			this.char_infos[67].x = 252;
			this.char_infos[67].y = 53;
			this.char_infos[67].width = 62;
			this.char_infos[67].height = 52;
			this.char_infos[67].xoffset = -1;
			this.char_infos[67].yoffset = 29;
			this.char_infos[67].xadvance = 69;
			this.char_infos[68].x = 189;
			this.char_infos[68].y = 212;
			this.char_infos[68].width = 62;
			this.char_infos[68].height = 52;
			this.char_infos[68].xoffset = -1;
			this.char_infos[68].yoffset = 29;
			this.char_infos[68].xadvance = 69;
			this.char_infos[69].x = 252;
			this.char_infos[69].y = 212;
			this.char_infos[69].width = 62;
			this.char_infos[69].height = 52;
			this.char_infos[69].xoffset = -1;
			this.char_infos[69].yoffset = 29;
			this.char_infos[69].xadvance = 69;
			this.char_infos[70].x = 315;
			this.char_infos[70].y = 212;
			this.char_infos[70].width = 62;
			this.char_infos[70].height = 52;
			this.char_infos[70].xoffset = -1;
			this.char_infos[70].yoffset = 29;
			this.char_infos[70].xadvance = 69;
			this.char_infos[71].x = 0;
			this.char_infos[71].y = 275;
			this.char_infos[71].width = 62;
			this.char_infos[71].height = 52;
			this.char_infos[71].xoffset = -1;
			this.char_infos[71].yoffset = 29;
			this.char_infos[71].xadvance = 69;
			this.char_infos[72].x = 63;
			this.char_infos[72].y = 265;
			this.char_infos[72].width = 62;
			this.char_infos[72].height = 52;
			this.char_infos[72].xoffset = -1;
			this.char_infos[72].yoffset = 29;
			this.char_infos[72].xadvance = 69;
			this.char_infos[73].x = 250;
			this.char_infos[73].y = 318;
			this.char_infos[73].width = 12;
			this.char_infos[73].height = 52;
			this.char_infos[73].xoffset = -1;
			this.char_infos[73].yoffset = 29;
			this.char_infos[73].xadvance = 20;
			this.char_infos[74].x = 113;
			this.char_infos[74].y = 318;
			this.char_infos[74].width = 52;
			this.char_infos[74].height = 52;
			this.char_infos[74].xoffset = -1;
			this.char_infos[74].yoffset = 29;
			this.char_infos[74].xadvance = 59;
			this.char_infos[75].x = 126;
			this.char_infos[75].y = 265;
			this.char_infos[75].width = 62;
			this.char_infos[75].height = 52;
			this.char_infos[75].xoffset = -1;
			this.char_infos[75].yoffset = 29;
			this.char_infos[75].xadvance = 69;
			this.char_infos[76].x = 189;
			this.char_infos[76].y = 265;
			this.char_infos[76].width = 62;
			this.char_infos[76].height = 52;
			this.char_infos[76].xoffset = -1;
			this.char_infos[76].yoffset = 29;
			this.char_infos[76].xadvance = 69;
			this.char_infos[77].x = 163;
			this.char_infos[77].y = 0;
			this.char_infos[77].width = 71;
			this.char_infos[77].height = 52;
			this.char_infos[77].xoffset = -1;
			this.char_infos[77].yoffset = 29;
			this.char_infos[77].xadvance = 79;
			this.char_infos[78].x = 252;
			this.char_infos[78].y = 265;
			this.char_infos[78].width = 62;
			this.char_infos[78].height = 52;
			this.char_infos[78].xoffset = -1;
			this.char_infos[78].yoffset = 29;
			this.char_infos[78].xadvance = 69;
			this.char_infos[79].x = 298;
			this.char_infos[79].y = 0;
			this.char_infos[79].width = 62;
			this.char_infos[79].height = 52;
			this.char_infos[79].xoffset = -1;
			this.char_infos[79].yoffset = 29;
			this.char_infos[79].xadvance = 69;
			this.char_infos[80].x = 0;
			this.char_infos[80].y = 63;
			this.char_infos[80].width = 62;
			this.char_infos[80].height = 52;
			this.char_infos[80].xoffset = -1;
			this.char_infos[80].yoffset = 29;
			this.char_infos[80].xadvance = 69;
			this.char_infos[81].x = 18;
			this.char_infos[81].y = 0;
			this.char_infos[81].width = 72;
			this.char_infos[81].height = 52;
			this.char_infos[81].xoffset = -1;
			this.char_infos[81].yoffset = 29;
			this.char_infos[81].xadvance = 74;
			this.char_infos[82].x = 63;
			this.char_infos[82].y = 53;
			this.char_infos[82].width = 62;
			this.char_infos[82].height = 52;
			this.char_infos[82].xoffset = -1;
			this.char_infos[82].yoffset = 29;
			this.char_infos[82].xadvance = 69;
			this.char_infos[83].x = 126;
			this.char_infos[83].y = 53;
			this.char_infos[83].width = 62;
			this.char_infos[83].height = 52;
			this.char_infos[83].xoffset = -1;
			this.char_infos[83].yoffset = 29;
			this.char_infos[83].xadvance = 69;
			this.char_infos[84].x = 189;
			this.char_infos[84].y = 53;
			this.char_infos[84].width = 62;
			this.char_infos[84].height = 52;
			this.char_infos[84].xoffset = -1;
			this.char_infos[84].yoffset = 29;
			this.char_infos[84].xadvance = 69;
			this.char_infos[85].x = 315;
			this.char_infos[85].y = 53;
			this.char_infos[85].width = 62;
			this.char_infos[85].height = 52;
			this.char_infos[85].xoffset = -1;
			this.char_infos[85].yoffset = 29;
			this.char_infos[85].xadvance = 69;
			this.char_infos[86].x = 126;
			this.char_infos[86].y = 212;
			this.char_infos[86].width = 62;
			this.char_infos[86].height = 52;
			this.char_infos[86].xoffset = -1;
			this.char_infos[86].yoffset = 29;
			this.char_infos[86].xadvance = 69;
			this.char_infos[87].x = 91;
			this.char_infos[87].y = 0;
			this.char_infos[87].width = 71;
			this.char_infos[87].height = 52;
			this.char_infos[87].xoffset = -1;
			this.char_infos[87].yoffset = 29;
			this.char_infos[87].xadvance = 79;
			this.char_infos[88].x = 126;
			this.char_infos[88].y = 106;
			this.char_infos[88].width = 62;
			this.char_infos[88].height = 52;
			this.char_infos[88].xoffset = -1;
			this.char_infos[88].yoffset = 29;
			this.char_infos[88].xadvance = 69;
			this.char_infos[89].x = 252;
			this.char_infos[89].y = 106;
			this.char_infos[89].width = 62;
			this.char_infos[89].height = 52;
			this.char_infos[89].xoffset = -1;
			this.char_infos[89].yoffset = 29;
			this.char_infos[89].xadvance = 69;
			this.char_infos[90].x = 315;
			this.char_infos[90].y = 159;
			this.char_infos[90].width = 62;
			this.char_infos[90].height = 52;
			this.char_infos[90].xoffset = -1;
			this.char_infos[90].yoffset = 29;
			this.char_infos[90].xadvance = 69;
			// Indices 91 to 94 are not assigned and stay zeroed by the loop.
			this.char_infos[95].x = 113;
			this.char_infos[95].y = 371;
			this.char_infos[95].width = 62;
			this.char_infos[95].height = 12;
			this.char_infos[95].xoffset = -1;
			this.char_infos[95].yoffset = 69;
			this.char_infos[95].xadvance = 69;
			this.char_infos[96].x = 337;
			this.char_infos[96].y = 318;
			this.char_infos[96].width = 17;
			this.char_infos[96].height = 21;
			this.char_infos[96].xoffset = -1;
			this.char_infos[96].yoffset = 20;
			this.char_infos[96].xadvance = 25;
		}
	}
}
