// Stand-in for package BlazorDexie, written from the library's callers: IndexedDB object stores.
// Values come and go as JSON strings, serialised by the .NET side.
const dbs = {};

export async function open(name, version, stores) {
    dbs[name] ??= new Promise((resolve, reject) => {
        const req = indexedDB.open(name, version);
        req.onupgradeneeded = () => {
            for (const [store, options] of Object.entries(stores))
                if (!req.result.objectStoreNames.contains(store))
                    req.result.createObjectStore(store, options);
        };
        req.onsuccess = () => resolve(req.result);
        req.onerror = () => { delete dbs[name]; reject(req.error); };
    });
    await dbs[name];
}

export async function run(name, storeName, operation, json) {
    const db = await dbs[name];
    const arg = json == null ? null : JSON.parse(json);
    const readonly = operation === 'get' || operation === 'getAll' || operation === 'getAllKeys';
    const tx = db.transaction(storeName, readonly ? 'readonly' : 'readwrite');
    const store = tx.objectStore(storeName);
    // An auto-increment key still at its default is left out, so the database assigns it.
    const value = v => { if (store.autoIncrement && !v[store.keyPath]) delete v[store.keyPath]; return v; };
    let req;
    switch (operation) {
        case 'add': case 'put': req = store[operation](value(arg)); break;
        case 'bulkPut': for (const v of arg) req = store.put(value(v)); break;
        case 'bulkDelete': for (const k of arg) req = store.delete(k); break;
        case 'get': case 'delete': req = store[operation](arg); break;
        default: req = store[operation]();
    }
    await new Promise((resolve, reject) => {
        tx.oncomplete = resolve;
        tx.onerror = tx.onabort = () => reject(tx.error);
    });
    return JSON.stringify(req?.result ?? null);
}
