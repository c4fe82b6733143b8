// Stand-in for the auth service, the cashier service and the game server that the client talks to.
// One process on 127.0.0.1: the login checks users.json, the cashier keeps each cashier's jackpot
// contributions (growing with the bets taken), and socket.io runs rounds forever (countdown, flight,
// crash), emitting each tick's CrashData AES-256-CBC encrypted as hex. POST /bets and
// POST /drop-jackpot are a tester's input. Port and round timings come from the environment.
const http = require('http');
const crypto = require('crypto');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const env = (name, fallback) => Number(process.env[name] || fallback);
const cfg = {
  port: env('PORT', 3000),
  countdown: env('COUNTDOWN_SECONDS', 10),
  wait: env('WAIT_SECONDS', 5),
  secondMs: env('SECOND_MS', 1000),
  flightTickMs: env('FLIGHT_TICK_MS', 100),
  oddsStep: env('ODDS_STEP', 0.01),
  minOdds: env('MIN_ODDS', 1.01),
  maxOdds: env('MAX_ODDS', 10),
};

// The development key and IV that the client's Crypto class holds.
const KEY = Buffer.from('cb71c8db2de00432a68507d10ee5a13f38ecbf66b9843bedacf7c920cf5ce089', 'hex');
const IV = Buffer.from('a4658d83d4ef606af02b888fadb295b1', 'hex');
const TIERS = { bronze: 0.01, silver: 0.005, gold: 0.002 };

const users = JSON.parse(fs.readFileSync(path.join(__dirname, 'users.json'), 'utf8'));
const contributions = new Map(users.map((u) => [u.user.id, { ...u.jackpot }]));

function encrypt(text) {
  const cipher = crypto.createCipheriv('aes-256-cbc', KEY, IV);
  return cipher.update(text, 'utf8', 'hex') + cipher.final('hex');
}

const round2 = (x) => Math.round(x * 100) / 100;

// ---- rounds ----
let roundNo = 0;
let round;
const pastOdds = [];
const roundIds = [];

function crashPoint() {
  const odds = Math.floor(99 / (1 - Math.random())) / 100;
  return round2(Math.min(cfg.maxOdds, Math.max(cfg.minOdds, odds)));
}

function newRound() {
  if (round) {
    pastOdds.unshift(round.generatedOdds);
    pastOdds.length = Math.min(pastOdds.length, 10);
  }
  roundNo += 1;
  round = {
    roundId: crypto.randomUUID(),
    referenceId: `RND-${String(roundNo).padStart(6, '0')}`,
    generatedOdds: crashPoint(),
    currentOdds: 1,
    timer: cfg.countdown,
    wait: cfg.wait,
    phase: 'countdown',
    bets: [],
  };
  roundIds.unshift(round.roundId);
  roundIds.length = Math.min(roundIds.length, 10);
}

function crashData() {
  const flying = round.phase !== 'countdown';
  return {
    timerCountdown: round.timer,
    timerCountdownValue: cfg.countdown,
    canPlaceBet: round.phase === 'countdown',
    currentOdds: round.currentOdds,
    generatedOdds: flying ? round.generatedOdds : 0,
    roundWaitTime: round.wait,
    roundWaitTimeValue: cfg.wait,
    roundBets: round.bets,
    allBets: round.bets,
    pastOdds,
    roundId: round.roundId,
    referenceId: round.referenceId,
    roundIds,
    rtp: 0.99,
    randomRound: roundNo,
    gameState: ['countdown', 'flight', 'crash'].indexOf(round.phase),
    connectedUsers: io.sockets.adapter.rooms.get('rounds')?.size ?? 0,
  };
}

function tick() {
  io.to('rounds').emit('crash', encrypt(JSON.stringify(crashData())));
  let delay = cfg.secondMs;
  if (round.phase === 'countdown') {
    round.timer -= 1;
    if (round.timer <= 0) {
      round.phase = 'flight';
      delay = cfg.flightTickMs;
    }
  } else if (round.phase === 'flight') {
    const next = round2(Math.max(round.currentOdds + 0.01, round.currentOdds * (1 + cfg.oddsStep)));
    if (next >= round.generatedOdds) {
      round.phase = 'crash';
      round.currentOdds = round.generatedOdds;
      for (const bet of round.bets) {
        const won = Number(bet.selectedOdd) <= round.generatedOdds;
        bet.cashoutAmount = won ? String(round2(Number(bet.amountPlaced) * Number(bet.selectedOdd))) : '0';
      }
    } else {
      round.currentOdds = next;
      delay = cfg.flightTickMs;
    }
  } else {
    round.wait -= 1;
    if (round.wait <= 0) newRound();
  }
  setTimeout(tick, delay);
}

// ---- HTTP ----
function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

function readBody(req) {
  return new Promise((resolve) => {
    let data = '';
    req.on('data', (chunk) => { data += chunk; });
    req.on('end', () => {
      const type = req.headers['content-type'] || '';
      try {
        resolve(type.includes('urlencoded') ? Object.fromEntries(new URLSearchParams(data)) : JSON.parse(data || '{}'));
      } catch {
        resolve(null);
      }
    });
  });
}

function login(body, res) {
  if (!body.username || !body.password) return send(res, 400, { message: 'Username and password are required' });
  const found = users.find((u) => u.username === body.username && u.password === body.password);
  if (!found) return send(res, 401, { message: 'Incorrect username or password' });
  const token = (hours) => ({
    token: crypto.randomBytes(24).toString('hex'),
    expires: new Date(Date.now() + hours * 3600e3).toISOString(),
  });
  return send(res, 200, {
    user: { ...found.user, lastlogin: new Date().toISOString() },
    tokens: { access: token(1), refresh: token(24 * 30) },
  });
}

function agentContribution(body, res) {
  const tiers = contributions.get(body.cashierId);
  if (!tiers) return send(res, 404, { message: 'Unknown cashier' });
  const now = new Date().toISOString();
  return send(res, 200, Object.keys(TIERS).map((type) => ({
    jackpotContributions: round2(tiers[type]),
    active: true,
    _id: `${body.cashierId}-${type}`,
    jackpotType: type,
    deviceId: body.cashierId,
    gameType: body.gameType,
    createdAt: now,
    updatedAt: now,
    __v: 0,
  })));
}

function placeBet(body, res) {
  const stake = Number(body.amountPlaced);
  const odd = Number(body.selectedOdd);
  if (!body.ticketId || !(stake > 0) || !(odd >= 1)) {
    return send(res, 400, { message: 'ticketId, amountPlaced > 0 and selectedOdd >= 1 are required' });
  }
  if (round.phase !== 'countdown') return send(res, 409, { message: 'Bets are closed' });
  const bet = {
    ticketId: String(body.ticketId),
    amountPlaced: String(stake),
    cashoutAmount: '0',
    roundId: round.roundId,
    selectedOdd: String(odd),
    id: String(round.bets.filter((b) => b.ticketId === String(body.ticketId)).length + 1),
  };
  round.bets.push(bet);
  const tiers = contributions.get(body.cashierId);
  if (tiers) for (const [type, share] of Object.entries(TIERS)) tiers[type] += stake * share;
  return send(res, 201, bet);
}

function dropJackpot(body, res) {
  const amount = Number(body.jackpotAmount);
  if (!body.ticketId || !(amount >= 0) || !TIERS[String(body.jackpotType).toLowerCase()]) {
    return send(res, 400, { message: 'ticketId, jackpotAmount and jackpotType (bronze, silver or gold) are required' });
  }
  const jackpot = { ticketId: String(body.ticketId), jackpotAmount: amount, jackpotType: String(body.jackpotType) };
  io.to('rounds').emit('drop-jackpot', JSON.stringify(jackpot));
  return send(res, 200, jackpot);
}

const routes = {
  '/v1/auth/login': login,
  '/cashier/v1/game/jackpot/agentContribution2': agentContribution,
  '/bets': placeBet,
  '/drop-jackpot': dropJackpot,
};

const server = http.createServer(async (req, res) => {
  const route = routes[req.url.split('?')[0]];
  if (!route || req.method !== 'POST') return send(res, 404, { message: 'Not found' });
  const body = await readBody(req);
  if (!body) return send(res, 400, { message: 'Malformed body' });
  return route(body, res);
});

const io = new Server(server);
io.on('connection', (socket) => {
  socket.on('join', (agentId, ack) => {
    socket.join('rounds');
    console.log(`join: ${agentId}`);
    if (typeof ack === 'function') ack({ joined: true, agentId, room: 'rounds' });
  });
});

newRound();
server.listen(cfg.port, '127.0.0.1', () => {
  console.log(`stand-in server on http://127.0.0.1:${server.address().port}`);
  tick();
});
