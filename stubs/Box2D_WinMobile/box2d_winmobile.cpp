// Stand-in for Box2D_WinMobile.dll, the game's own native wrapper around Box2D, as
// libBox2D_WinMobile.so: every entry point Physics/Box2D.cs and Physics/Box2DBody.cs declare,
// handing the simulation to Box2D 2.4 (Debian's libbox2d).
// Units on the managed side: positions (body centres) and sizes in pixels, y down; velocities
// in pixels per second; gravity in pixels per second squared; body rotations in radians, but
// the Create*Body calls take degrees (World.cs converts saved radians to degrees for them).
// Box2D works in pixels / SCALE. Masses are reported in pixel units (density times area in
// square pixels), as the score and fragment counts that divide mass by density and by the
// scale expect (BuildingPart.cs, ExplodingBuilding.cs).
#include <box2d/box2d.h>
#include <cmath>

static const float SCALE = 30.0f; // pixels per metre

typedef void (*BeginContactCallback)(b2Body *bodyA, b2Body *bodyB, float normalX, float normalY);
typedef void (*PostSolveCallback)(b2Body *bodyA, b2Body *bodyB);

static BeginContactCallback beginContact;
static PostSolveCallback postSolve;

// What the game keeps per body beside Box2D's own state.
struct BodyInfo
{
	void *userData = nullptr;
	b2Vec2 customGravity = b2Vec2(0, 0); // pixels per second squared
	bool usingCustomGravity = false;
};

static BodyInfo *Info(b2Body *body)
{
	return reinterpret_cast<BodyInfo *>(body->GetUserData().pointer);
}

class ContactListener : public b2ContactListener
{
	void BeginContact(b2Contact *contact) override
	{
		if (!beginContact)
			return;
		b2WorldManifold manifold;
		contact->GetWorldManifold(&manifold);
		beginContact(contact->GetFixtureA()->GetBody(), contact->GetFixtureB()->GetBody(),
			manifold.normal.x, manifold.normal.y);
	}

	void PostSolve(b2Contact *contact, const b2ContactImpulse *impulse) override
	{
		if (postSolve)
			postSolve(contact->GetFixtureA()->GetBody(), contact->GetFixtureB()->GetBody());
	}
};

struct World
{
	b2World world;
	ContactListener listener;

	World(float gravityX, float gravityY) : world(b2Vec2(gravityX / SCALE, gravityY / SCALE))
	{
		world.SetContactListener(&listener);
	}
};

static b2Body *CreateBody(World *w, float x, float y, float degrees, const b2Shape &shape, float density, float restitution)
{
	b2BodyDef bodyDef;
	bodyDef.type = b2_dynamicBody;
	bodyDef.position.Set(x / SCALE, y / SCALE);
	bodyDef.angle = degrees * b2_pi / 180.0f;
	bodyDef.userData.pointer = reinterpret_cast<uintptr_t>(new BodyInfo());
	b2Body *body = w->world.CreateBody(&bodyDef);
	b2FixtureDef fixtureDef;
	fixtureDef.shape = &shape;
	fixtureDef.density = density;
	fixtureDef.friction = 0.5f;
	fixtureDef.restitution = restitution;
	body->CreateFixture(&fixtureDef);
	return body;
}

extern "C" {

void SetBeginContactCallback(BeginContactCallback callback)
{
	beginContact = callback;
}

void SetPostSolveCallback(PostSolveCallback callback)
{
	postSolve = callback;
}

void GetPhysicsScale(float *scale)
{
	*scale = SCALE;
}

World *CreateWorld(float gravityX, float gravityY)
{
	return new World(gravityX, gravityY);
}

void DestroyWorld(World *w)
{
	for (b2Body *b = w->world.GetBodyList(); b; b = b->GetNext())
		delete Info(b);
	delete w;
}

// A triangle standing on its base: apex at the top middle of its width x height box, whose
// centre is (x, y).
b2Body *CreateTriangleBody(World *w, float x, float y, int width, int height, float degrees, float density)
{
	b2Vec2 vertices[3] = {
		b2Vec2(-width / 2.0f / SCALE, height / 2.0f / SCALE),
		b2Vec2(width / 2.0f / SCALE, height / 2.0f / SCALE),
		b2Vec2(0, -height / 2.0f / SCALE)
	};
	b2PolygonShape shape;
	shape.Set(vertices, 3);
	return CreateBody(w, x, y, degrees, shape, density, 0.0f);
}

b2Body *CreateRectangleBody(World *w, float x, float y, int width, int height, float degrees, float density)
{
	b2PolygonShape shape;
	shape.SetAsBox(width / 2.0f / SCALE, height / 2.0f / SCALE);
	return CreateBody(w, x, y, degrees, shape, density, 0.0f);
}

b2Body *CreateCircleBody(World *w, float x, float y, float radius, float density)
{
	b2CircleShape shape;
	shape.m_radius = radius / SCALE;
	return CreateBody(w, x, y, 0.0f, shape, density, 0.3f);
}

// Stable when no enabled dynamic body is awake and moving: a circle left rolling on flat ground
// (Box2D has no rolling resistance) creeps on for ever under 1 pixel a second and never sleeps.
int IsStable(World *w)
{
	for (b2Body *b = w->world.GetBodyList(); b; b = b->GetNext())
		if (b->GetType() == b2_dynamicBody && b->IsEnabled() && b->IsAwake()
			&& (b->GetLinearVelocity().Length() * SCALE > 1.0f || std::fabs(b->GetAngularVelocity()) > 0.05f))
			return 0;
	return 1;
}

void RemoveBody(World *w, b2Body *body)
{
	delete Info(body);
	w->world.DestroyBody(body);
}

b2Body *GetBodyAt(World *w, float x, float y)
{
	struct Query : b2QueryCallback
	{
		b2Vec2 point;
		b2Body *found = nullptr;
		bool ReportFixture(b2Fixture *fixture) override
		{
			if (!fixture->TestPoint(point))
				return true;
			found = fixture->GetBody();
			return false;
		}
	} query;
	query.point.Set(x / SCALE, y / SCALE);
	b2AABB box;
	box.lowerBound = query.point - b2Vec2(0.001f, 0.001f);
	box.upperBound = query.point + b2Vec2(0.001f, 0.001f);
	w->world.QueryAABB(&query, box);
	return query.found;
}

// Steps the world by seconds, giving bodies that use custom gravity their own pull in place of
// the world's, then reports up to maxBodies bodies: pointer, position, rotation and velocity.
void UpdateWorld(World *w, float seconds, int firstSimulation, b2Body **bodies, float *x, float *y,
	float *rotation, float *linearVelX, float *linearVelY, int maxBodies, int *bodyCount)
{
	for (b2Body *b = w->world.GetBodyList(); b; b = b->GetNext())
	{
		BodyInfo *info = Info(b);
		if (info->usingCustomGravity && b->IsEnabled())
			b->ApplyForceToCenter(b->GetMass() / SCALE * info->customGravity, false);
	}
	w->world.Step(seconds, 8, 3);
	int n = 0;
	for (b2Body *b = w->world.GetBodyList(); b && n < maxBodies; b = b->GetNext(), n++)
	{
		bodies[n] = b;
		x[n] = b->GetPosition().x * SCALE;
		y[n] = b->GetPosition().y * SCALE;
		rotation[n] = b->GetAngle();
		linearVelX[n] = b->GetLinearVelocity().x * SCALE;
		linearVelY[n] = b->GetLinearVelocity().y * SCALE;
	}
	*bodyCount = n;
}

static void GetContactBodies(b2Body *body, b2Body **contactBodies, int maxBodies, int *count, bool touchingOnly)
{
	int n = 0;
	for (b2ContactEdge *edge = body->GetContactList(); edge && n < maxBodies; edge = edge->next)
		if (!touchingOnly || edge->contact->IsTouching())
			contactBodies[n++] = edge->other;
	*count = n;
}

// The bodies touching this one.
void GetInContactBodies(b2Body *body, b2Body **contactBodies, int maxBodies, int *count)
{
	GetContactBodies(body, contactBodies, maxBodies, count, true);
}

// The bodies touching this one or so near that their bounding boxes overlap.
void GetInContactBodiesLenient(b2Body *body, b2Body **contactBodies, int maxBodies, int *count)
{
	GetContactBodies(body, contactBodies, maxBodies, count, false);
}

void GetBodyPosition(b2Body *body, float *x, float *y)
{
	*x = body->GetPosition().x * SCALE;
	*y = body->GetPosition().y * SCALE;
}

void SetBodyPosition(b2Body *body, float x, float y)
{
	body->SetTransform(b2Vec2(x / SCALE, y / SCALE), body->GetAngle());
}

void GetBodyRotation(b2Body *body, float *rotation)
{
	*rotation = body->GetAngle();
}

void SetBodyRotation(b2Body *body, float rotation)
{
	body->SetTransform(body->GetPosition(), rotation);
}

// BodyType in ConstantsEnums.cs: Static = 0, Dynamic = 2, as Box2D numbers them.
void SetBodyType(b2Body *body, int bodyType)
{
	body->SetType(static_cast<b2BodyType>(bodyType));
}

void GetBodyType(b2Body *body, int *bodyType)
{
	*bodyType = body->GetType();
}

void GetBodyLinearVelocity(b2Body *body, float *x, float *y)
{
	*x = body->GetLinearVelocity().x * SCALE;
	*y = body->GetLinearVelocity().y * SCALE;
}

void SetBodyLinearVelocity(b2Body *body, float x, float y)
{
	body->SetLinearVelocity(b2Vec2(x / SCALE, y / SCALE));
}

void SetBodyAwake(b2Body *body, int awake)
{
	body->SetAwake(awake != 0);
}

void SetBodyActive(b2Body *body, int active)
{
	body->SetEnabled(active != 0);
}

void IsBodyActive(b2Body *body, int *active)
{
	*active = body->IsEnabled();
}

void SetBodyBullet(b2Body *body, int isBullet)
{
	body->SetBullet(isBullet != 0);
}

void IsBodyBullet(b2Body *body, int *isBullet)
{
	*isBullet = body->IsBullet();
}

void SetBodyAngularVelocity(b2Body *body, float v)
{
	body->SetAngularVelocity(v);
}

void GetBodyAngularVelocity(b2Body *body, float *v)
{
	*v = body->GetAngularVelocity();
}

void SetBodyUserData(b2Body *body, void *obj)
{
	Info(body)->userData = obj;
}

void *GetBodyUserData(b2Body *body)
{
	return Info(body)->userData;
}

void SetBodyLinearDamping(b2Body *body, float damping)
{
	body->SetLinearDamping(damping);
}

void SetBodyAngularDamping(b2Body *body, float damping)
{
	body->SetAngularDamping(damping);
}

void GetBodyMass(b2Body *body, float *mass)
{
	*mass = body->GetMass() * SCALE * SCALE;
}

void GetMass(b2Body *body, float *mass)
{
	GetBodyMass(body, mass);
}

void GetBodyDensity(b2Body *body, float *density)
{
	*density = body->GetFixtureList()->GetDensity();
}

void SetBodyCustomGravity(b2Body *body, float x, float y)
{
	Info(body)->customGravity.Set(x, y);
}

void GetBodyCustomGravity(b2Body *body, float *x, float *y)
{
	*x = Info(body)->customGravity.x;
	*y = Info(body)->customGravity.y;
}

void SetBodyUsingCustomGravity(b2Body *body, int usingCustomGravity)
{
	Info(body)->usingCustomGravity = usingCustomGravity != 0;
	body->SetGravityScale(usingCustomGravity ? 0.0f : 1.0f);
}

void IsBodyUsingCustomGravity(b2Body *body, int *usingCustomGravity)
{
	*usingCustomGravity = Info(body)->usingCustomGravity;
}

// The corners of a polygon body, or for a circle four points on its rim a quarter turn apart
// from its rotation, in world pixels.
void GetBodyVertexCount(b2Body *body, int *vertexCount)
{
	b2Shape *shape = body->GetFixtureList()->GetShape();
	*vertexCount = shape->GetType() == b2Shape::e_polygon ? static_cast<b2PolygonShape *>(shape)->m_count : 4;
}

void GetBodyVertex(b2Body *body, int index, float *x, float *y)
{
	b2Shape *shape = body->GetFixtureList()->GetShape();
	b2Vec2 local;
	if (shape->GetType() == b2Shape::e_polygon)
		local = static_cast<b2PolygonShape *>(shape)->m_vertices[index];
	else
		local.Set(shape->m_radius * std::cos(index * b2_pi / 2), shape->m_radius * std::sin(index * b2_pi / 2));
	b2Vec2 p = body->GetWorldPoint(local);
	*x = p.x * SCALE;
	*y = p.y * SCALE;
}

// Wakes every body in contact with this one, so that what rests on it falls when it goes.
void WakeContactBodies(b2Body *body)
{
	for (b2ContactEdge *edge = body->GetContactList(); edge; edge = edge->next)
		edge->other->SetAwake(true);
}

// The other enabled bodies of this body's world whose centres lie within radius pixels of
// (posX, posY). The caller's array holds 100 (Body.GetWithinRadiusPhysicsBodies).
void GetWithinRadiusBodies(b2Body *body, float posX, float posY, float radius, b2Body **nearbyBodies, int *count)
{
	const int capacity = 100;
	b2Vec2 centre(posX / SCALE, posY / SCALE);
	int n = 0;
	for (b2Body *b = body->GetWorld()->GetBodyList(); b && n < capacity; b = b->GetNext())
		if (b != body && b->IsEnabled() && b2Distance(b->GetPosition(), centre) * SCALE <= radius)
			nearbyBodies[n++] = b;
	*count = n;
}

}
