/*
 * Pools particle-system copies per prefab name, plays them at a point and scale, and returns them
 * to the pool once they have finished. A prefab must be registered through SetParticle first.
 * PlayParticle and PlayBoundParticleEffect do nothing for unregistered names and hand the work to
 * PlayParticleCoroutine, which pops or creates a copy, waits out its run, then pushes it back.
 * Both dictionaries use the prefab name as key and are emptied together on the ExitGame event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 임시로 파티클을 재생하기 위한 클래스
public class IVParticleSystemManager : SingletonMonoBehaviour<IVParticleSystemManager>
{
    /// <summary>
    /// Pools are keyed by GameObject name, so two prefabs with the same name share one pool and one
    /// prefab entry.
    /// </summary>
    private Dictionary<string, Stack<ParticleSystem>> _particleDictionary = new Dictionary<string, Stack<ParticleSystem>>();
    private Dictionary<string, GameObject> _particlePrefabDictionary = new Dictionary<string, GameObject>();

    protected override void OnAwake()
    {
        base.OnAwake();
        IVGameEvent.AddListener(IVGameEventEnum.ExitGame, OnExitGame);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ExitGame, OnExitGame);
    }

    private void OnExitGame()
    {
        foreach (var item in _particleDictionary)
        {
            // Count is read once before popping, because each Pop lowers it.
            var count = item.Value.Count;
            for(var i = 0; i < count; ++i)
            {
                Destroy(item.Value.Pop().gameObject);
            }
        }
        
        _particleDictionary.Clear();
        _particlePrefabDictionary.Clear();
    }

    // 미리 파티클을 생성해두기 위한 메서드
    public void SetParticle(GameObject particle, int startPoolSize = 1)
    {
        if (particle == null) { return; }
        // 이미 이펙트가 들어있는 경우에는 시작 이펙트를 등록하지 않는다.
        if (_particleDictionary.ContainsKey(particle.name)) { return; }

        _particleDictionary.Add(particle.name, new Stack<ParticleSystem>());
        _particlePrefabDictionary.Add(particle.name, particle);

        // Copies are parented to this manager and deactivated. A startPoolSize of 0 or less
        // registers an empty pool that fills on demand.
        for(int i = 0; i < startPoolSize; ++i)
        {
            var instance = Instantiate(particle, this.transform).GetComponent<ParticleSystem>();
            _particleDictionary[particle.name].Push(instance);
            instance.gameObject.SetActive(false);
        }
    }

    // 여기에 이펙트를 추가하고 scale로 크기를 조절한다.
    public void PlayParticle(GameObject particle, Vector3 point, float scale = 1f)
    {
        if (particle == null) { return; }
        if (_particleDictionary.ContainsKey(particle.name))
        {
            StartCoroutine(PlayParticleCoroutine(particle.name, point, scale));
        }
    }

    public void PlayBoundParticleEffect(GameObject particle, Vector3 point, float velocity)
    {
        // 튀어오른 높이가 일정 높이 이하인 경우에는 효과를 내지 않음
        if (velocity < 2f) { return; }
        // 일단 높이에 따라서 효과 크기를 조절하기는 하지만,
        // 일정 높이 이상의 튑에는 효과 크기는 변하지는 않음
        var scale = Mathf.Lerp(0, 0.4f, velocity/10f);

        if (_particleDictionary.ContainsKey(particle.name))
        {
            StartCoroutine(PlayParticleCoroutine(particle.name, point, scale));
        }
    }

    IEnumerator PlayParticleCoroutine(string key, Vector3 point, float scale)
    {
        if(!_particleDictionary.ContainsKey(key))
        {
            yield break;
        }

        ParticleSystem particle;

        // An empty pool creates a fresh copy that is pushed back later, so the pool grows to the
        // most copies ever playing at once. With a start size of 1 and three overlapping plays, it
        // ends up holding 3.
        if (_particleDictionary[key].Count == 0)
        {
            particle = Instantiate(_particlePrefabDictionary[key], transform).GetComponent<ParticleSystem>();
        }
        else
        {
            particle = _particleDictionary[key].Pop();
        }

        particle.transform.localScale = scale * Vector3.one;
        particle.transform.position = point;
        particle.gameObject.SetActive(true);

        particle.Play();

        // Waits for emission plus the longest particle lifetime, so the last particles fade before
        // deactivation; a 1 s duration and a 0.5 s lifetime give 1.5 s.
        yield return IVYieldInstructionCache.WaitForSeconds(particle.main.duration + particle.main.startLifetime.constantMax);

        particle.gameObject.SetActive(false);

        // The pool is gone once the game has exited; the copy goes with it.
        if (_particleDictionary.ContainsKey(key)) _particleDictionary[key].Push(particle);
        else Destroy(particle.gameObject);
    }
}
