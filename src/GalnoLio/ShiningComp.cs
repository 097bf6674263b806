/*
 * Flashes the entity's SpriteRenderer between targetColor and white. Start begins the effect for a
 * given duration, and Update toggles the color whenever counter passes step. Stop restores white,
 * whether called directly or once During has elapsed. A SpriteRenderer must be on the entity when
 * this is added.
 */
using Microsoft.Xna.Framework;

using Nez;
using Nez.Sprites;


namespace GalnoLio;

public class ShiningComp : Component, IUpdatable
{
    private SpriteRenderer spriteRenderer;
    private readonly float step = 0.05f;
    private float counter = 0;
    private float ElapsedTime;
    private float During;
    private bool isShining = false;
    private bool isColored;
    private Color targetColor;

    public ShiningComp(Color color)
    {
        targetColor = color;
    }
        
    public override void OnAddedToEntity()
    {
        spriteRenderer = Entity.GetComponent<SpriteRenderer>();
    }

    public void Start(float during)
    {
        During = during;
        counter = 0;
        isColored = true;
        isShining = true;
        ElapsedTime = 0;
        UpdateColor();
    }
        
    public void Stop()
    {
        isShining = false;
        isColored = false;
        UpdateColor();
    }

    private void UpdateColor()
    {
        spriteRenderer.Color = isColored ? targetColor : Color.White;
    }

    public void Update()
    {
        if(!isShining) return;
        if (ElapsedTime >= During)
        {
            Stop();
            return;
        }
            
        float deltaTime = Time.DeltaTime;
        counter += deltaTime;
        ElapsedTime += deltaTime;
        // With step 0.05 the color flips about every 0.05 s, so Start(1) gives roughly 20 flips
        // before Stop.
        if (counter >= step)
        {
            counter = 0;
            isColored = !isColored;
            UpdateColor();
        }
    }
}
